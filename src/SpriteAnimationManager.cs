/*
 * Loads sprite sets from Resources into a static dictionary keyed by collection name, once, on the
 * first use of either lookup method. Each set is sorted by sprite name read as an integer, so
 * frames play in numeric order.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SpriteAnimationManager : MonoBehaviour {

    public static Dictionary<string, List<Sprite>> spritesDict;
    static bool initialised;

    public static void Setup()
    {
        if (!initialised)
        {
            // Create the dictionary
            spritesDict = new Dictionary<string, List<Sprite>>();

            // Create dictionary of animations to load
            Dictionary<string, string> animLibrary = new Dictionary<string, string>();
            // Each entry maps a collection name to the Resources folder its sprites are loaded
            // from.
            animLibrary.Add("visualDistraction1", "ZingEyeTracking/VisualDistractions/Distraction1");
           
            // Loop through dictionary to create list of sprites
            foreach (KeyValuePair<string, string> pair in animLibrary)
            {
                Sprite[] sprites = Resources.LoadAll<Sprite>(pair.Value); // Load the sprites

                foreach (Sprite currSprite in sprites)
                {
                    // A key is created only when its folder yields a sprite, so looking up an
                    // empty collection throws KeyNotFoundException.
                    if (!spritesDict.ContainsKey(pair.Key))
                    {
                        spritesDict[pair.Key] = new List<Sprite>();
                    }

                    spritesDict[pair.Key].Add(currSprite);
                }
            }

            SortAllSpriteCollections();

            initialised = true;
        }
    }

    static void SortAllSpriteCollections()
    {
        foreach (KeyValuePair<string, List<Sprite>> pair in spritesDict)
        {
            pair.Value.Sort(delegate (Sprite x, Sprite y)
            {
                // Names must parse as integers or int.Parse throws; numeric order puts 10 after 9,
                // where text order would put it after 1.
                return int.Parse(x.name).CompareTo(int.Parse(y.name));
            });
        }
    }

    public static Sprite GetSpriteForAnimation(string spriteCollectionName, int spriteIndex)
    {
        if (!initialised)
        {
            Setup();
        }

        return spritesDict[spriteCollectionName][spriteIndex];
    }

    public static int GetNumberOfSpritesInCollection(string spriteCollectionName)
    {
        if (!initialised)
        {
            Setup();
        }

        return spritesDict[spriteCollectionName].Count;
    }
}
