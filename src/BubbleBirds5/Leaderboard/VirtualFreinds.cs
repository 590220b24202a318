using UnityEngine;
using System;
using System.Collections.Generic;
using Boomlagoon.JSON;
using CalveVel.Helpers.Http;
using BubbleBirds5.Bundle;
#if UNITY_IOS
using UnityEngine.iOS;
#endif
using CalveVel.Helpers.Singleton;
using CalveVel.Helpers.XSF;
using CalveVel.Helpers.FileSystem;
using ICSharpCode.SharpZipLib.Zip;
using System.Security.Cryptography;

namespace BubbleBirds5.Leaderboard
{
    [Serializable]
    public sealed class DataFriend
    {
        public int idFriend;
        public int score;

        public string nameIcon = String.Empty;

        public DataFriend()
        {

        }

        public void ParseFriend(JSONObject data)
        {
            if (data.ContainsKey("id"))
            {
                idFriend = (int)data.GetNumber("id");
            }
            if (data.ContainsKey("score"))
            {
                score = (int)data.GetNumber("score");
            }
            nameIcon = "VirtualFriend_" + idFriend;
        }
    }

    [Serializable]
    public sealed class DataLevelFriends
    {
        public int numberLevel = 0;
        public string idLevel = String.Empty;

        public List<DataFriend> friends = new List<DataFriend>();

        public DataLevelFriends()
        {

        }

        public void ParseFriends(JSONArray data)
        {
            friends.Clear();
            foreach (var item in data)
            {
                var dataFriend = new DataFriend();
                dataFriend.ParseFriend(item.Obj);
                friends.Add(dataFriend);
            }
        }

    }

    [Serializable]
    public sealed class VirtualFriends
    {
        private Action onCompleteParseFriends;
        [SerializeField]
        private List<DataLevelFriends> dataFriends = new List<DataLevelFriends>();

        private List<String> nameVirtualFriend = new List<String>();

        public VirtualFriends(Action onComplete)
        {
            onCompleteParseFriends = onComplete;
            this.nameVirtualFriend.Add("Steve");
            this.nameVirtualFriend.Add("Bob");
            this.nameVirtualFriend.Add("Carl");
            this.nameVirtualFriend.Add("Birdie");
            this.nameVirtualFriend.Add("Kobe");
            this.nameVirtualFriend.Add("Johnny");
            this.nameVirtualFriend.Add("George");
            this.nameVirtualFriend.Add("Lilly");
            this.nameVirtualFriend.Add("Michael");

            XSFHttpManager.Instance.GetFileAsString("VirtualFriends.json", LoadResponseCallback, null, FileRequestMode.Normal);
        }

        public DataLevelFriends GetDataLevelFriends(int numLevel)
        {
            Predicate<DataLevelFriends> predicate = val => val.numberLevel == numLevel;
            return dataFriends.Find(predicate);
        }

        public DataLevelFriends GetDataLevelFriends(string idLevel)
        {
            Predicate<DataLevelFriends> predicate = val => val.idLevel == idLevel;
            return dataFriends.Find(predicate);
        }

        public void GetIconFriend(String nameIcon, Action<Texture, System.Object> onComplete)
        {
            var pathNameIcon = String.Format("Textures/VirtualFriends/{0}",nameIcon);
            Texture resource = Resources.Load<Texture>(pathNameIcon);
            if ((onComplete != null)&&(resource != null))
            {
                onComplete(resource,null);
            }
            else
            {
                UnityEngine.Debug.LogException(new Exception(String.Format("Unable to load {0} icon from Resurces!",pathNameIcon)));
            }
        }

        private void OnFailLoadTexture(FailRequestLoad err)
        {
            UnityEngine.Debug.LogError(err.msgError);
        }

        public String GetNameFriend(int idFriend)
        {
            if ((idFriend >= 0) && (idFriend < this.nameVirtualFriend.Count))
            {
                return this.nameVirtualFriend[idFriend];
            }
            else
            {
                return String.Empty;
            }
        }

        private void LoadResponseCallback(HttpResult httpResult)
        {
            if (httpResult.ResponseState == HttpResult.ResponseStatesEnum.OK)
            {
                try
                {
                    this.ParseJSONAllChallenges(httpResult.ResponseString);
                }
                catch (Exception exp)
                {
                    Debug.LogException(exp);
                }
            }
        }

        private void ParseJSONAllChallenges(string json)
        {
            this.dataFriends.Clear();
            JSONArray jsonArray = JSONArray.Parse(json);
            int tmpC = 1;
            foreach (JSONValue iter in jsonArray)
            {
                var dataLevelFriend = new DataLevelFriends();
                dataLevelFriend.numberLevel = tmpC;
                dataLevelFriend.idLevel = "Level " + tmpC;
                dataLevelFriend.ParseFriends(iter.Array);
                dataFriends.Add(dataLevelFriend);
                tmpC++;
            }
            if (onCompleteParseFriends != null)
            {
                onCompleteParseFriends();
            }
        }
    }
}
