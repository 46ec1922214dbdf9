public static class LobbyMutationHelper
{
    /// <summary>
    /// Credits the obtained items to the account: gems to the wallet, the rest to the items.
    /// </summary>
    public static void ApplyGenericItemResponse(GenericItemResponseData responseData)
    {
        AccountObj account = AxieSessionHelper.GetAccount();

        foreach (ExploreLootObj obtainedItem in responseData.obtainedItems)
        {
            if (obtainedItem.itemName.Equals("Gem"))
            {
                account.wallet.gemAmount += obtainedItem.quantity;
                continue;
            }

            ExploreLootObj item = account.items.Find(accountItem => accountItem.itemName.Equals(obtainedItem.itemName));

            if (item == null)
            {
                item = new ExploreLootObj();
                item.itemName = obtainedItem.itemName;
                account.items.Add(item);
            }

            item.quantity += obtainedItem.quantity;
        }
    }
}
