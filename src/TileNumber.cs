/*
 * Puts text on a tile's label: Awake caches the first TextMeshProUGUI below it, and SetNumber does
 * nothing when there is none.
 */
using UnityEngine;
using TMPro;

public class TileNumber : MonoBehaviour
{
    private TextMeshProUGUI textMeshPro;

    void Awake()
    {
        // Find the TextMeshProUGUI component in children
        textMeshPro = GetComponentInChildren<TextMeshProUGUI>();
    }

    public void SetNumber(string number)
    {
        if (textMeshPro != null)
        {
            textMeshPro.text = number;
        }
    }
}
