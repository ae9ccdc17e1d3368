/*
 * Runs a fixed check of MergeDictionary at start and logs the result. The merge copies to,
 * overwrites shared keys with the values from from, adds keys found only in from, then replaces
 * the caller's reference. Here dic2 ends with test=hoi, test1=hoi1, test5=1 and test4=jezus.
 */
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections.Generic;

public class iCloudGetDataBack : MonoBehaviour
{
    protected static void MergeDictionary<Key, Value>(Dictionary<Key, Value> from, ref Dictionary<Key, Value> to)
    {
        Dictionary<Key, Value> tempFrom = new Dictionary<Key, Value>(from);
        Dictionary<Key, Value> tempTo = new Dictionary<Key, Value>(to);

        foreach (var pair in to)
        {
            if (from.ContainsKey(pair.Key))
            {
               tempTo[pair.Key] = tempFrom[pair.Key];
               tempFrom.Remove(pair.Key);
            }
        }

        foreach (var pair in tempFrom)
        {
           tempTo.Add(pair.Key, pair.Value);
        }

        // Only the caller's variable is redirected; the dictionary it held before is not changed.
        to = tempTo;
    }
    private void Start()
    {
        Dictionary<string,string> dic = new Dictionary<string,string>();
        Dictionary<string,string> dic2 = new Dictionary<string,string>();
        dic.Add("test","hoi");
        dic.Add("test1","hoi1");
        dic.Add("test4","jezus");

        dic2.Add("test","1");
        dic2.Add("test1","1");
        dic2.Add("test5","1");

        MergeDictionary(dic, ref dic2);

        foreach (var pair in dic2)
        {
            Debug.Log("============= Key: " + pair.Key + " Value: " + pair.Value + " =================== ");
        }
    }
}
