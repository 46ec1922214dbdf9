/*
 * One loot row showing an entry as "name xN". AddLoot raises the referenced entry's quantity in
 * place and redraws, so quantity 3 followed by AddLoot(2) shows x5.
 */
using UnityEngine;
using TMPro;

public class LandExploreLootNodeController : MonoBehaviour
{
    public ExploreLootObj exploreLootRef;
    public TextMeshProUGUI lootText;

    public void SetLoot(LandExploreMapController mapController, ExploreLootObj exploreLoot)
    {
        exploreLootRef = exploreLoot;

        RefreshLoot();
    }

    public void AddLoot(int quantity)
    {
        exploreLootRef.quantity += quantity;

        RefreshLoot();
    }

    private void RefreshLoot()
    {
        lootText.text = exploreLootRef.itemName + " x" + exploreLootRef.quantity;
    }
}
