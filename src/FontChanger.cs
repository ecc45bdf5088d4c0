/*
 * Swaps the font on each loaded Text and CurvedTextMe object, including inactive ones, running in
 * edit mode as well as play mode.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class FontChanger : MonoBehaviour
{

    public Font newFont;
    public bool apply;
    public bool shouldApply;


    void Update()
    {

        // Both flags must be set; shouldApply is cleared after one pass, so the swap runs once
        // until it is set again while apply stays on.
        if (apply && shouldApply)
        {
            var texts = Resources.FindObjectsOfTypeAll<Text>();
            Debug.Log(String.Format("Text objects found: {0}", texts.Length));

            foreach (var text in texts)
            {
                Debug.Log(text.name);
                text.font = newFont;
            }

            var curvedTexts = Resources.FindObjectsOfTypeAll<CurvedTextMe>();
            Debug.Log(String.Format("Curved Text objects found: {0}", curvedTexts.Length));

            foreach (var text in curvedTexts)
            {
                text.font = newFont;
            }

            shouldApply = false;
        }

    }
}
