/*
 * Holds an inspector-edited palette that maps colour types to colours. It is served from a single
 * scene object that GetColourBank finds, or creates from a resource, and keeps across scene loads.
 * GetColourFromPalette resolves a type to a colour with an alpha chosen by the caller.
 */
using System.Collections.Generic;
using UnityEngine;

public class ColourBank : MonoBehaviour {

    public AppColourBankData appColours;

    [System.Serializable]
    public class AppColourBankData
    {
        public List<ColourBankDataEntry> colourBankData;
    }

    [System.Serializable]
    public class ColourBankDataEntry
    {
        public ColourType colourType = ColourType.Primary;
        public Color colour = Color.black;
    }

    public enum ColourType
    {
        Primary = 0,
        PrimaryLight = 1,
        PrimaryDark = 2,

        Secondary = 3,
        SecondaryLight = 4,
        SecondaryDark = 5,

        Grey = 6,
        GreyLight = 7,
        GreyDark = 8,

        White = 9,
        Black = 10,

        Red = 11,
        Green = 12,
        Blue = 13,
        Brown = 14,
        Pink = 15,
        Yellow = 16,
        Purple = 17,

        SpotlightYellow = 18
    }

    public static ColourBank GetColourBank()
    {
        if (GameObject.Find("ColourBank") == null)
        {
            // Naming the clone lets the Find below, and later calls, locate it instead of creating
            // another.
            Instantiate(Resources.Load<Transform>("ColourBank")).name = "ColourBank";
        }

        ColourBank colourBank = GameObject.Find("ColourBank").GetComponent<ColourBank>();

        DontDestroyOnLoad(colourBank.gameObject);

        return colourBank;
    }

    public Color GetColourFromPalette(ColourBank.ColourType colourType, float alpha = 1)
    {
        // Red is the fallback for a type with no palette entry, and White and Black ignore the
        // palette.
        Color newColour = Color.red;

        switch (colourType)
        {
            case ColourBank.ColourType.White:
                newColour = Color.white;
                break;
            case ColourBank.ColourType.Black:
                newColour = Color.black;
                break;
            default:

                // Only the first entry matching the type counts, so duplicates later in the list
                // are ignored.
                foreach (ColourBankDataEntry colourBankData in appColours.colourBankData)
                {
                    if (colourBankData.colourType == colourType)
                    {
                        newColour = colourBankData.colour;
                        break;
                    }
                }

                break;
        }

        // The stored alpha is discarded, so a palette colour with alpha 0.5 comes back at alpha 1
        // by default.
        newColour = new Color(newColour.r, newColour.g, newColour.b, alpha);

        return newColour;
    }
}
