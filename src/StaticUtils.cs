/*
 * Sets the interactable flag of every given UI selectable to one shared on or off state.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class StaticUtils {
    public static void SetSelectableStates(bool state, params Selectable[] selectables) {
        foreach (Selectable selectable in selectables) {
            selectable.interactable = state;
        }
    }
}
