/*
 * Holds test-only values read from a JSON file under the persistent data path, used only when the
 * build settings enable test config. Initialize resets the defaults and then loads the file, while
 * the singleton's Init only resets the defaults before the base init. If the switch is off, the
 * file is missing or parsing gives null, the defaults stay: IsUseTestID false and MoneySpentValue
 * 0.
 */
using System.IO;
using Boomlagoon.JSON;
using CalveVel.Helpers.Singleton;

namespace BubbleBirds5.Test
{
    public class TestConfigManager : PermanentSingleton<TestConfigManager>
    {
        public bool IsUseTestID { get; private set; }

        public float MoneySpentValue { get; private set; }

        public string PathTestConfig
        {
            get
            {
                var path = string.Format("{0}/Data/testconfig.json", UnityEngine.Application.persistentDataPath);
                return path;
            }
        }

        public static bool IsActiveTestConfig
        {
            get { return BuildDataSettings.Get.useTestConfig; }
        }

        public bool IsExistTestConfig
        {
            get
            {
                return File.Exists(PathTestConfig);
            }
        }

        public void Initialize()
        {
            SetDefaultParams();
            LoadTestConfig();
        }

        public override void Init()
        {
            SetDefaultParams();
            base.Init();
        }

        private void SetDefaultParams()
        {
            IsUseTestID = false;
            MoneySpentValue = 0f;
        }

        private void LoadTestConfig()
        {
            if (!IsActiveTestConfig)
                return;

            if (IsExistTestConfig)
            {
                var config = JSONObject.Parse(File.ReadAllText(PathTestConfig));
                if (config != null)
                {
                    ParseTestParams(config);
                }
            }
        }

        private void ParseTestParams(JSONObject config)
        {
            // A file without this key leaves MoneySpentValue at 0; the JSON number comes back as a
            // double and is narrowed to float.
            if (config.ContainsKey("moneySpentValue"))
            {
                MoneySpentValue = (float)config.GetNumber("moneySpentValue");
            }
        }
    }
}
