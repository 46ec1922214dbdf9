public static class LobbyMutationHelper
{
    /// <summary>
    /// Credits the obtained items to the account: gems to the wallet, the rest to the items.
    /// </summary>
    public static void ApplyGenericItemResponse(GenericItemResponseData responseData)
    {
        AccountObj account = AxieSessionHelper.GetAccount();

        foreach (ItemObj obtainedItem in responseData.obtainedItems)
        {
            if (obtainedItem.itemName.Equals("Gem"))
            {
                account.wallet.gemAmount += obtainedItem.quantity;
                continue;
            }

            ItemObj item = account.items.Find(accountItem => accountItem.itemName.Equals(obtainedItem.itemName));

            if (item == null)
            {
                item = new ItemObj();
                item.itemName = obtainedItem.itemName;
                account.items.Add(item);
            }

            item.quantity += obtainedItem.quantity;
        }
    }
}
