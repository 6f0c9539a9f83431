/*
 * Checks that MoveFile creates the missing destination folders and, when the destination already
 * exists, leaves both files as they are while still returning true.
 */
using BrataVan.Helpers;
using Xunit;

namespace BrataVan.Tests;

public class FileHelperTests
{
    [Fact]
    public void MoveFile_CreatesFolderTree_AndLeavesExistingDestinationAlone()
    {
        var root = Directory.CreateTempSubdirectory().FullName;
        var source = Path.Combine(root, "a.txt");
        var destination = Path.Combine(root, "x", "y", "a.txt");
        File.WriteAllText(source, "uno");

        Assert.True(FileHelper.MoveFile(source, destination));
        Assert.False(File.Exists(source));
        Assert.Equal("uno", File.ReadAllText(destination));

        // The second move targets an existing file: the source stays put and the destination keeps
        // "uno".
        File.WriteAllText(source, "dos");
        Assert.True(FileHelper.MoveFile(source, destination));
        Assert.True(File.Exists(source));
        Assert.Equal("uno", File.ReadAllText(destination));
    }
}
