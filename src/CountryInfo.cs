/*
 * Builds a lookup from code strings to flag sprites when the asset is enabled, pairing the flag
 * and code arrays by index.
 */
using UnityEngine;
using System.Collections.Generic;

public class CountryInfo : ScriptableObject 
{
    [SerializeField]
    public Dictionary<string,Sprite> countryData;
    public Sprite[] flag;
    public string[] code;


    void OnEnable()
    {
        // The dictionary is built only once; one already set is kept.
        if(countryData == null)
        {
            countryData = new Dictionary<string, Sprite>(flag.Length);
            for (int i = 0 ; i < flag.Length ; i++)
            {
                // Null or empty codes are skipped; a duplicate code makes Add throw, and the catch
                // logs that code and moves on.
                try{
                    if(!string.IsNullOrEmpty(code[i]))
                        countryData.Add(code[i],flag[i]);
                }catch{
                    Debug.Log(code[i]);
                }
            }
        }
    }
}
