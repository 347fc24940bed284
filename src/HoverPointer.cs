/*
 * Swaps the mouse cursor to a hand or text-input texture while the pointer is over an interactable
 * UI control on the same object. It restores the default cursor on exit, disable or destroy. Every
 * handler acts only in desktop, WebGL or editor runs, as reported by GameSystem, and the textures
 * it sets are loaded in Start.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

public class HoverPointer : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// Cursor shown over buttons, toggles, sliders and scroll views.
    /// </summary>
    private Texture2D buttonTex;

    /// <summary>
    /// Cursor shown over legacy and TextMeshPro input fields.
    /// </summary>
    private Texture2D inputTex;

    // Use this for initialization
    private void Start()
    {
        if (GameSystem.IsDesktopBuild() || GameSystem.IsWebGL() || GameSystem.IsUnityEditor())
        {
            buttonTex = Resources.Load<Texture2D>("Cursor/zingcursor_hand");

            inputTex = Resources.Load<Texture2D>("Cursor/zingcursor_input");

            // Reset to default cursor
            Cursor.SetCursor(null, new Vector2(0, 0), CursorMode.Auto);
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (GameSystem.IsDesktopBuild() || GameSystem.IsWebGL() || GameSystem.IsUnityEditor())
        {
            if (eventData != null)
            {
                // Resetting first means an object with none of the listed controls, or only
                // non-interactable ones, shows the default cursor.
                Cursor.SetCursor(null, new Vector2(0, 0), CursorMode.Auto);

                // The hotspot sits 8 pixels right of the texture's top-left corner.
                Vector2 cursorHotspot = new Vector2(8, 0);

                if (GetComponent<Button>() != null && GetComponent<Button>().interactable && GetComponent<Button>().enabled)
                {
                    Cursor.SetCursor(buttonTex, cursorHotspot, CursorMode.Auto);
                }

                if (GetComponent<Toggle>() != null && GetComponent<Toggle>().interactable)
                {
                    Cursor.SetCursor(buttonTex, cursorHotspot, CursorMode.Auto);
                }

                if (GetComponent<Slider>() != null && GetComponent<Slider>().interactable)
                {
                    Cursor.SetCursor(buttonTex, cursorHotspot, CursorMode.Auto);
                }

                // A scroll view gets the hand cursor with no interactable check.
                if (GetComponent<ScrollRect>() != null)
                {
                    Cursor.SetCursor(buttonTex, cursorHotspot, CursorMode.Auto);
                }

                // Checks run in order and each can override the last, so an input field on the
                // same object as a button wins.
                if (GetComponent<InputField>() != null && GetComponent<InputField>().interactable)
                {
                    Cursor.SetCursor(inputTex, cursorHotspot, CursorMode.Auto);
                }

                if (GetComponent<TMP_InputField>() != null && GetComponent<TMP_InputField>().interactable)
                {
                    Cursor.SetCursor(inputTex, cursorHotspot, CursorMode.Auto);
                }
            }
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (GameSystem.IsDesktopBuild() || GameSystem.IsWebGL() || GameSystem.IsUnityEditor())
        {
            // Exit always restores the default, whatever the enter handler chose.
            Cursor.SetCursor(null, new Vector2(0, 0), CursorMode.Auto);
        }
    }

    private void OnDestroy()
    {
        if (GameSystem.IsDesktopBuild() || GameSystem.IsWebGL() || GameSystem.IsUnityEditor())
        {
            Cursor.SetCursor(null, new Vector2(0, 0), CursorMode.Auto);
        }
    }

    private void OnDisable()
    {
        if (GameSystem.IsDesktopBuild() || GameSystem.IsWebGL() || GameSystem.IsUnityEditor())
        {
            // Reset to default cursor
            Cursor.SetCursor(null, new Vector2(0, 0), CursorMode.Auto);
        }
    }
}
