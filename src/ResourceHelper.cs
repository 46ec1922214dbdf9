/*
 * Loads land sprites from Resources under Lands/ or LandIcons/ by the given path; a missing sprite
 * gives null.
 */
using UnityEngine;

public static class ResourceHelper
{
    public static Sprite LoadLandSprite(string imageUrl)
    {
        return Resources.Load<Sprite>("Lands/" + imageUrl);
    }

    public static Sprite LoadLandIconsSprite(string iconUrl)
    {
        return Resources.Load<Sprite>("LandIcons/" + iconUrl);
    }
}
