/*
 * Looks up the device's country code once and keeps it in prefs. On start, if a code is already
 * stored, it calls PlayfabManager's PushPendingActions and removes this component. Otherwise a
 * coroutine requests a JSON location and reads only country_code through JsonUtility. It then
 * stores and flushes that code, sets the display name with the saved name and the code, and
 * removes itself.
 */
using System.Collections;
using UnityEngine;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public class LocationHelper: MonoBehaviour
{
    const string GEOLOCATION_URL = "http://freegeoip.net/json/";
    const int RETRY_INTERVAL = 30;
    const int MAX_RETRIES = 5;
    /// <summary>
    /// Counts finished requests. The first failure waits 3 s, failures two to four wait
    /// RETRY_INTERVAL, and the fifth failure stops retrying with the component left in place.
    /// </summary>
    int retry_count;

    [System.Serializable]
    private class GeoLocation
    {
        public string country_code;
    }

    void Start()
    {
        string code = PlayerPrefs.GetString("country_code", string.Empty);
        if (string.IsNullOrEmpty(code))
        {
            StartCoroutine(GetLocation());
        }
        else
        {
            com.telvania.PlayfabManager.Instance.PushPendingActions();
            Destroy(this);
        }
    }

    IEnumerator GetLocation()
    {
        using (var www = new WWW(GEOLOCATION_URL))
        {
            yield return www;
            retry_count++;

            if (string.IsNullOrEmpty(www.error))
            {
                GeoLocation geo = JsonUtility.FromJson<GeoLocation>(www.text);
                Debug.Log(geo.country_code);
                PlayerPrefs.SetString("country_code", geo.country_code);
                PlayerPrefs.Flush();
                com.telvania.PlayfabManager.Instance.SetDisplayName(PlayerPrefs.GetString("name", string.Empty), geo.country_code);
                Destroy(this);
            }
            else if (retry_count < 2)
            {
                yield return new WaitForSeconds(3);
                StartCoroutine(GetLocation());
            }
            else if (retry_count < MAX_RETRIES)
            {
                yield return new WaitForSeconds(RETRY_INTERVAL);
                StartCoroutine(GetLocation());
            }
        }
    }
}
