using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace WelbeVel.iCloud
{
    public class iCloudGameSaving : Singleton<iCloudGameSaving>
    {
        /// <summary>
        /// This local data will be updated to the cloud.
        /// </summary>
        protected Dictionary<string, byte[]> localdata = new Dictionary<string, byte[]>();

        /// <summary>
        /// This dictionary contains all the data that will be merged with the locale data.
        /// </summary>
        protected Dictionary<string, byte[]> remoteData = new Dictionary<string, byte[]>();

        /// <summary>
        /// Is data received from the cloud?
        /// </summary>
        protected bool dataLoaded = false;

        /// <summary>
        /// If true, first load then save
        /// </summary>
        protected bool loadAndSave = false;
        /// <summary>
        /// Is called after data from the cloud was received.
        /// </summary>
        public static System.Action OnLoadedDataCompleted;

        /// <summary>
        /// Is called after data was saved to the cloud, with the result.
        /// </summary>
        public static System.Action<bool> OnGameSaved;


        protected override void Awake()
        {
            base.Awake();
            LoadData();
        }

        /// <summary>
        /// Merges the dictionary.
        /// </summary>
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

            to = tempTo;
        }


        /// <summary>
        /// Load the cloud data.
        /// </summary>
        public static void LoadData()
        {
            ISN_GameSaves.ActionSavesFetched += Singleton<iCloudGameSaving>.instance.OnCloudDataReceivedAction;
            ISN_GameSaves.Instance.FetchSavedGames();
        }
        /// <summary>
        /// Called after  receiving data from the cloud.
        /// </summary>
        /// <param name="data">Data.</param>
        protected void OnCloudDataReceivedAction(GK_FetchResult data)
        {
            ISN_GameSaves.ActionSavesFetched -= Singleton<iCloudGameSaving>.instance.OnCloudDataReceivedAction;
            if (data.SavedGames.Count == 0)
            {
                dataLoaded = true;
                if (loadAndSave)
                {
                    loadAndSave = false;
                    SaveData();
                }
                return;
            }

            GK_SavedGame saveData = data.SavedGames.Find((GK_SavedGame a) => { return a.Name == "GameSaveData"; });

            if (saveData != null)
            {
                dataLoaded = false;
                saveData.ActionDataLoaded += SaveDataLoaded;
                saveData.LoadData();
            }
            else
            {
                //no saved data from cloud
                dataLoaded = true;
                if (loadAndSave)
                {
                    loadAndSave = false;
                    SaveData();
                }
            }

            Debug.Log("================== OnCloudDataReceivedAction: " + (saveData != null ? "true" : "false") + " dataLoaded: " + dataLoaded + "======================");
        }
        /// <summary>
        /// Data was received from the cloud.
        /// </summary>
        /// <param name="data">The received data.</param>
        protected void SaveDataLoaded(GK_SaveDataLoaded data)
        {
            remoteData = ByteArrayToObject<Dictionary<string, byte[]>>(data.SavedGame.Data) ?? localdata ?? new Dictionary<string, byte[]>();
            Debug.Log("================== Data loaded === loadAndSave: " + loadAndSave + "======================");
            if (loadAndSave)
            {
                loadAndSave = false;
                dataLoaded = true;
                SaveData();
            }
            else
            {
                MergeDictionary(remoteData, ref localdata);

                foreach (var pair in remoteData)
                {
                    Debug.Log("================== " + pair.Key + " ======================");
                }
                Debug.Log(GetInt("totalmoney", -1));
            }

            dataLoaded = true;

            if (OnLoadedDataCompleted != null)
                OnLoadedDataCompleted();

            Debug.Log("==================== got data: " + (ByteArrayToObject<Dictionary<string, byte[]>>(data.SavedGame.Data) != null ? "true" : "false") + "=======================");
            Debug.Log("================== ---- ======================");

            foreach (KeyValuePair<string, byte[]> t in remoteData)
            {
                Debug.Log("================== " + t + " ======================");
            }
        }


        /// <summary>
        /// Must be called whenever you want to save data to the cloud.
        /// </summary>
        public static void SaveData()
        {
            if (Singleton<iCloudGameSaving>.instance.dataLoaded)
            {
                MergeDictionary<string, byte[]>(Singleton<iCloudGameSaving>.instance.localdata, ref Singleton<iCloudGameSaving>.instance.remoteData);

                ISN_GameSaves.ActionGameSaved += Singleton<iCloudGameSaving>.instance.HandleActionGameSaved;
                ISN_GameSaves.Instance.SaveGame(ObjectToByteArray(Singleton<iCloudGameSaving>.instance.remoteData), "GameSaveData");
                Debug.Log("================== Save data to cloud ======================");
            }
            else
            {
                Singleton<iCloudGameSaving>.instance.loadAndSave = true;
                LoadData();
            }
        }

        /// <summary>
        /// Removes all data and saves to the cloud. No data will be merged anymore.
        /// </summary>
        public static void ClearSaveData()
        {
            Singleton<iCloudGameSaving>.instance.localdata.Clear();
            Singleton<iCloudGameSaving>.instance.remoteData.Clear();
            ISN_GameSaves.Instance.SaveGame(ObjectToByteArray(new Dictionary<string, byte[]>()), "GameSaveData");
        }


        /// <summary>
        /// Method that is called after data was saved to the cloud.
        /// </summary>
        /// <param name="res">Res.</param>
        protected void HandleActionGameSaved(GK_SaveResult res)
        {
            ISN_GameSaves.ActionGameSaved -= Singleton<iCloudGameSaving>.instance.HandleActionGameSaved;

            if (OnGameSaved !=null)
                OnGameSaved(res.IsSucceeded);

            if (res.IsSucceeded)
            {

                Debug.Log("================== Saved Succeeded ======================");
            }
            else
            {
                Debug.Log("================ Saved Not Succeeded ====================");
            }
        }


        /// <summary>
        /// Sets the float.
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="Value">Value.</param>
        public static void SetFloat(string key, float Value)
        {
            SetData(key, BitConverter.GetBytes(Value));
        }
        /// <summary>
        /// Sets the int.
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="Value">Value.</param>
        public static void SetInt(string key, int Value)
        {
            SetData(key, BitConverter.GetBytes(Value));
        }
        /// <summary>
        /// Sets the string.
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="Value">Value.</param>
        public static void SetString(string key, string Value)
        {
            SetData(key, System.Text.UTF8Encoding.UTF8.GetBytes(Value));
        }
        /// <summary>
        /// Sets the object.
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="Value">Value.</param>
        public static void SetObject(string key, object Value)
        {
            SetData(key, ObjectToByteArray(Value));
        }
        /// <summary>
        /// Sets the data.
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="Value">Value.</param>
        public static void SetData(string key, byte[] Value)
        {
            if (Singleton<iCloudGameSaving>.instance.localdata.ContainsKey(key))
            {
                Singleton<iCloudGameSaving>.instance.localdata[key] = Value;
            }
            else
            {
                Singleton<iCloudGameSaving>.instance.localdata.Add(key, Value);
            }

        }

        /// <summary>
        /// Gets the float.
        /// </summary>
        /// <returns>The float.</returns>
        /// <param name="key">Key.</param>
        /// <param name="defaultValue">Default value.</param>
        public static float GetFloat(string key, float defaultValue)
        {
            if (Singleton<iCloudGameSaving>.instance.localdata.ContainsKey(key))
            {
                try
                {
                    return BitConverter.ToSingle(Singleton<iCloudGameSaving>.instance.localdata[key], 0);
                }
                catch
                {
                    return defaultValue;
                }
            }
            else
            {
                return defaultValue;
            }
        }
        /// <summary>
        /// Gets the int.
        /// </summary>
        /// <returns>The int.</returns>
        /// <param name="key">Key.</param>
        /// <param name="defaultValue">Default value.</param>
        public static int GetInt(string key, int defaultValue)
        {
            if (Singleton<iCloudGameSaving>.instance.localdata.ContainsKey(key))
            {
                try
                {
                    return BitConverter.ToInt32(Singleton<iCloudGameSaving>.instance.localdata[key], 0);
                }
                catch
                {
                    return defaultValue;
                }
            }
            else
            {
                return defaultValue;
            }
        }
        /// <summary>
        /// Gets the string.
        /// </summary>
        /// <returns>The string.</returns>
        /// <param name="key">Key.</param>
        /// <param name="defaultValue">Default value.</param>
        public static string GetString(string key, string defaultValue)
        {
            if (Singleton<iCloudGameSaving>.instance.localdata.ContainsKey(key))
            {
                try
                {
                    return System.Text.UTF8Encoding.UTF8.GetString(Singleton<iCloudGameSaving>.instance.localdata[key]);
                }
                catch
                {
                    return defaultValue;
                }
            }
            else
            {
                return defaultValue;
            }
        }
        /// <summary>
        /// Gets the byte array.
        /// </summary>
        /// <returns>The byte array.</returns>
        /// <param name="key">Key.</param>
        public static byte[] GetByteArray(string key)
        {
            if (Singleton<iCloudGameSaving>.instance.localdata.ContainsKey(key))
            {
                return Singleton<iCloudGameSaving>.instance.localdata[key];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the object.
        /// </summary>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        /// <param name="key">Key.</param>
        public static T GetObject<T>(string key) where T : class
        {
            return (T)GetObject(key);
        }
        /// <summary>
        /// Gets the object.
        /// </summary>
        /// <param name="key">Key.</param>
        public static object GetObject(string key)
        {
            if (Singleton<iCloudGameSaving>.instance.localdata.ContainsKey(key))
            {
                try
                {
                    return ByteArrayToObject(Singleton<iCloudGameSaving>.instance.localdata[key]);
                }
                catch
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }


        /// <summary>
        /// Converts a genertic object to a byte array
        /// </summary>
        /// <param name="obj">The object to convert.</param>
        public static byte[] ObjectToByteArray(System.Object obj)
        {
            if (obj == null)
                return null;
            BinaryFormatter bf = new BinaryFormatter();
            MemoryStream ms = new MemoryStream();
            bf.Serialize(ms, obj);
            return ms.ToArray();
        }

        /// <summary>
        /// Converts a byte array to the original object of type T
        /// </summary>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        /// <param name="arrBytes">Arr bytes.</param>
        public static T ByteArrayToObject<T>(byte[] arrBytes) where T : class
        {
            return (T)ByteArrayToObject(arrBytes);
        }

        /// <summary>
        /// Converts a byte array to an generic object.
        /// </summary>
        /// <param name="arrBytes">Arr bytes.</param>
        public static object ByteArrayToObject(byte[] arrBytes)
        {
            try
            {
                MemoryStream memStream = new MemoryStream();
                BinaryFormatter binForm = new BinaryFormatter();
                memStream.Write(arrBytes, 0, arrBytes.Length);
                memStream.Seek(0, SeekOrigin.Begin);
                return binForm.Deserialize(memStream);
            }
            catch
            {
                return null;
            }
        }
    }
}
