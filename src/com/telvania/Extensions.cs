/*
 * Small helpers used across the game: delayed callbacks, element-by-element list conversion,
 * switching UI interactability in bulk, and localized text lookup by key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace com.telvania
{
    public static class Extensions
    {
        /// <summary>
        /// Runs callback after dtime seconds of scaled game time. The coroutine belongs to mono, so
        /// it ends if mono is destroyed or its GameObject is deactivated.
        /// </summary>
        public static void DelayExecution(this MonoBehaviour mono, float dtime, Action callback)
        {
            mono.StartCoroutine(IEDelayActoin(dtime, callback));
        }

        static IEnumerator IEDelayActoin(float dtime, Action callback)
        {
            yield return new WaitForSeconds(dtime);
            callback.Invoke();
        }

        /// <summary>
        /// T is the target type and comes first. For example, ints.ConvertList&lt;string, int&gt;()
        /// turns {1, 2} into {"1", "2"}. An element that Convert.ChangeType cannot convert throws.
        /// </summary>
        public static List<T> ConvertList<T, U>(this List<U> input)
        {
            List<T> list = new List<T>(input.Count);
            foreach (U u in input)
            {
                T t = (T)Convert.ChangeType(u, typeof(T));
                list.Add(t);
            }
            return list;
        }

        /// <summary>
        /// Only the params list changes; the element being extended is left as it is.
        /// </summary>
        public static void SetSelectableStates(this Selectable element, bool state, params Selectable[] selectables)
        {
            foreach (Selectable selectable in selectables)
            {
                selectable.interactable = state;
            }
        }

        public static void SetSelectableStates(this Selectable[] selectables, bool state)
        {
            foreach (Selectable selectable in selectables)
            {
                selectable.interactable = state;
            }
        }

        public static string GetLocalizedText(this string key)
        {
            return SmartLocalization.LanguageManager.Instance.GetTextValue(key);
        }
    }
}
