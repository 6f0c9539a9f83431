/*
 * Checks that a handler subscribed through one EventAggregatorHelper receives messages published
 * through another instance, only for the exact message type, and no longer receives anything once
 * unsubscribed.
 */
using BrataVan.Helpers;
using Xunit;

// EventAggregatorHelper keeps one shared subscriber list, which view models in other test classes also use.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BrataVan.Tests;

public class EventAggregatorTests
{
    private class Ping { public string Text; }
    private class SubPing : Ping { }
    private class Pong { }

    [Fact]
    public void Handler_ReceivesExactTypeFromAnotherInstance_UntilUnsubscribed()
    {
        var received = new List<string>();
        Action<Ping> handler = p => received.Add(p.Text);
        var subscriber = new EventAggregatorHelper();
        var publisher = new EventAggregatorHelper();

        subscriber.Subscribe(handler);
        publisher.Publish(new Ping { Text = "uno" });
        publisher.Publish(new Pong());
        // SubPing derives from Ping, yet it is not delivered to the Ping handler, so matching is
        // by exact type.
        publisher.Publish(new SubPing { Text = "derivado" });
        subscriber.Unsubscribe(handler);
        publisher.Publish(new Ping { Text = "dos" });

        Assert.Equal(new[] { "uno" }, received);
    }
}
