/*
 * Tests the provider manager, the bank-account manager and the bank-account view model against the
 * database. A provider inserted through the manager without a wallet appears in the unfiltered
 * GetAllBy(null) listing. A wallet filter returns only that wallet's providers, and Disable
 * removes a provider from listings. Bank accounts keep at most one principal per provider and
 * wallet, whether set by insert or update. The view model loads the accounts and selects the
 * principal one.
 */
using BrataVan.ViewModel.Finance;
using Logic.Database;
using Logic.Managers.Finance;
using Logic.Managers.Util;
using Logic.Models.Finance;
using Logic.Models.Util;
using Xunit;

namespace BrataVan.Tests;

public class ProvidersTests
{
    private static int NewWallet() => DbHelper.Insert("INSERT INTO FIN_Wallet (Name, Id_Empresa) VALUES ('Cartera proveedores', 1)");

    private static int NewProvider(int walletId) =>
        DbHelper.Insert("INSERT INTO UTIL_Provider (Wallet_ID, ProviderName) VALUES (@walletId, 'Fletes del Valle')", new { walletId });

    [Fact]
    public void ProviderManager_InsertsUpdatesAndDisables_FilteringByWallet()
    {
        var walletId = NewWallet();
        var inWallet = NewProvider(walletId);
        var manager = new UTIL_ProviderManager();
        // No Wallet_ID is set, so this provider must show in the unfiltered listing but not under
        // walletId.
        var provider = new UTIL_Provider { ProviderName = "Cartones", RFC = "CAR010101AAA", DiscountMXN = 12.5, IdUserCreated = 7 };
        manager.Insert(provider);
        Assert.True(manager.Success, manager.Message);
        provider.Provider_ID = manager.InsertedId;

        provider.ProviderName = "Cartones del Norte";
        provider.IdUserModified = 8;
        manager.Update(provider);
        // After Update, InsertedId holds the updated provider's own id.
        Assert.Equal(provider.Provider_ID, manager.InsertedId);

        manager.GetAllBy(null);
        var stored = Assert.Single(manager.DataList, p => p.Provider_ID == provider.Provider_ID);
        // Rows loaded from the database come back with HasChange false.
        Assert.Equal(("Cartones del Norte", 12.5, false), (stored.ProviderName, stored.DiscountMXN, stored.HasChange));
        Assert.Contains(manager.DataList, p => p.Provider_ID == inWallet);

        manager.GetAllBy(walletId);
        // The wallet filter yields only the provider inserted with SQL into that wallet.
        Assert.Equal(inWallet, Assert.Single(manager.DataList).Provider_ID);

        // After Disable the wallet listing is empty while Success stays true.
        manager.Disable(inWallet, 8);
        manager.GetAllBy(walletId);
        Assert.True(manager.Success);
        Assert.Empty(manager.DataList);
    }

    [Fact]
    public void DataBankViewModel_LoadsAccounts_AndOnlyOneStaysPrincipal()
    {
        var walletId = NewWallet();
        var providerId = NewProvider(walletId);
        var manager = new UTIL_ProviderDataBankManager();
        var first = new ProviderDataBank { Provider_ID = providerId, Wallet_ID = walletId, BankNameMXN = "Banorte", ClabeMXN = "072", IsPrincipal = true };
        manager.Insert(first);
        // The id is read back from the table. Only this provider's first account exists at this
        // point, so the scalar query finds exactly that row.
        first.id_providerDataBank = Convert.ToInt32(DbHelper.Scalar("SELECT id_providerDataBank FROM UTIL_ProviderDataBank WHERE Provider_ID = @providerId", new { providerId }));
        // This second account is also marked principal. The test then expects it to be the only
        // principal, so the flag on the first account must be cleared.
        manager.Insert(new ProviderDataBank { Provider_ID = providerId, Wallet_ID = walletId, BankNameUSD = "BBVA", ClabeUSD = "012", IsPrincipal = true });
        Assert.True(manager.Success, manager.Message);

        var vm = new UTIL_ProvidersDataBankViewModel(providerId, walletId, 7);
        Assert.Equal(2, vm.ProvidersDataBank.Count);
        Assert.Equal("BBVA", Assert.Single(vm.ProvidersDataBank, p => p.IsPrincipal).BankNameUSD);
        // The view model's selected account is the principal one.
        Assert.True(vm.SelectedProvider.IsPrincipal);

        // Updating the first account as principal moves the flag back; the changed CLABE tells
        // which account holds it.
        first.IsPrincipal = true;
        first.ClabeMXN = "0721";
        manager.Update(first);
        manager.GetAllBy(providerId, walletId);
        Assert.Equal("0721", Assert.Single(manager.DataList, p => p.IsPrincipal).ClabeMXN);

        // Deleting the first account leaves one row for the provider and wallet.
        manager.Delete(first.id_providerDataBank);
        manager.GetAllBy(providerId, walletId);
        Assert.Single(manager.DataList);
    }
}
