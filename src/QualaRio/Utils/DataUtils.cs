/*
 * Builds lists of display-name and value pairs, such as language names with codes, modifier keys,
 * letter keys and numbered filter entries. Most lists are read at call time from JSON files in the
 * DataJson folder beside the executable and deserialized with Newtonsoft.Json. The rest are built
 * in code. Every call reads its file again, so changes to the JSON appear on the next call. A
 * missing file surfaces as an exception from the StreamReader constructor.
 */
using System.IO;
using Newtonsoft.Json;
using WpfAppTest.Model;
using static System.Net.Mime.MediaTypeNames;

namespace QualaRio.Utils
{
    class DataUtils
    {
        /// <summary>
        /// The path is BaseDirectory joined with a path that starts with a slash; Windows accepts
        /// the resulting doubled and mixed separators.
        /// </summary>
        public static List<CheckBoxItem> GetCountryList()
        {
            StreamReader sr = new StreamReader(AppDomain.CurrentDomain.BaseDirectory + "/DataJson/Country.json");
            string jsonText = sr.ReadToEnd();
            // Newtonsoft returns null when the file holds the JSON literal null, so callers can
            // get null as well as an empty list.
            return JsonConvert.DeserializeObject<List<CheckBoxItem>>(jsonText);
        }

        /// <summary>
        /// The four LanSuperBean loaders differ only in the file they read: SuperFrom, SuperAiFrom,
        /// SuperTo and SuperAiTo.
        /// </summary>
        public static List<LanSuperBean> GetSuperFromList()
        {
            StreamReader sr = new StreamReader(AppDomain.CurrentDomain.BaseDirectory + "/DataJson/SuperFrom.json");
            string jsonText = sr.ReadToEnd();
            return JsonConvert.DeserializeObject<List<LanSuperBean>>(jsonText);
        }

        public static List<LanSuperBean> GetSuperAiFromList()
        {
            StreamReader sr = new StreamReader(AppDomain.CurrentDomain.BaseDirectory + "/DataJson/SuperAiFrom.json");
            string jsonText = sr.ReadToEnd();
            return JsonConvert.DeserializeObject<List<LanSuperBean>>(jsonText);
        }

        public static List<LanSuperBean> GetSuperToList()
        {
            StreamReader sr = new StreamReader(AppDomain.CurrentDomain.BaseDirectory + "/DataJson/SuperTo.json");
            string jsonText = sr.ReadToEnd();
            return JsonConvert.DeserializeObject<List<LanSuperBean>>(jsonText);
        }

        public static List<LanSuperBean> GetSuperAiToList()
        {
            StreamReader sr = new StreamReader(AppDomain.CurrentDomain.BaseDirectory + "/DataJson/SuperAiTo.json");
            string jsonText = sr.ReadToEnd();
            return JsonConvert.DeserializeObject<List<LanSuperBean>>(jsonText);
        }

        public static List<CheckBoxItem> GetHighList()
        {
            StreamReader sr = new StreamReader(AppDomain.CurrentDomain.BaseDirectory + "/DataJson/High.json");
            string jsonText = sr.ReadToEnd();
            return JsonConvert.DeserializeObject<List<CheckBoxItem>>(jsonText);
        }

        /// <summary>
        /// When isFrom is true, an auto entry goes in at index 0, giving 20 items instead of 19, so
        /// the same language sits one index later in the from list than in the to list.
        /// </summary>
        public static List<CheckBoxItem> GetBaiduList(bool isFrom)
        {
            List<CheckBoxItem> baiLans = new List<CheckBoxItem>();
            if (isFrom)
            {
                baiLans.Add(new CheckBoxItem("自动检测", "auto"));
            }
            // Values are short codes passed on as they stand; several, such as kor, fra and spa,
            // are not two-letter ISO 639-1 codes, so code that reads them cannot assume that
            // standard.
            baiLans.Add(new CheckBoxItem("中文", "zh"));
            baiLans.Add(new CheckBoxItem("英文", "en"));
            baiLans.Add(new CheckBoxItem("日语", "jp"));
            baiLans.Add(new CheckBoxItem("韩语", "kor"));
            baiLans.Add(new CheckBoxItem("法语", "fra"));
            baiLans.Add(new CheckBoxItem("德语", "de"));
            baiLans.Add(new CheckBoxItem("意大利语", "it"));
            baiLans.Add(new CheckBoxItem("西班牙语", "spa"));
            baiLans.Add(new CheckBoxItem("俄语", "ru"));
            baiLans.Add(new CheckBoxItem("荷兰语", "nl"));
            baiLans.Add(new CheckBoxItem("马来语", "may"));
            baiLans.Add(new CheckBoxItem("丹麦语", "dan"));
            baiLans.Add(new CheckBoxItem("瑞典语", "swe"));
            baiLans.Add(new CheckBoxItem("印尼语", "id"));
            baiLans.Add(new CheckBoxItem("波兰语", "pl"));
            baiLans.Add(new CheckBoxItem("罗马尼亚语", "rom"));
            baiLans.Add(new CheckBoxItem("土耳其语", "tr"));
            baiLans.Add(new CheckBoxItem("希腊语", "el"));
            baiLans.Add(new CheckBoxItem("匈牙利语", "hu"));

            return baiLans;
        }

        /// <summary>
        /// Modifier choices with None first; each item's text and value are the same, so Control
        /// maps to Control.
        /// </summary>
        public static List<CheckBoxItem> GetKey1List()
        {
            List<CheckBoxItem> baiLans = new List<CheckBoxItem>()
            {
                new CheckBoxItem("None","None"),
                new CheckBoxItem("Alt", "Alt"),
                new CheckBoxItem("Control", "Control"),
                new CheckBoxItem("Shift", "Shift"),
                new CheckBoxItem("Windows", "Windows")
            };

            return baiLans;
        }

        /// <summary>
        /// Twenty-six entries, A through Z, with text equal to value; C# collection initializers
        /// allow the trailing comma after Z.
        /// </summary>
        public static List<CheckBoxItem> GetKey2List()
        {
            List<CheckBoxItem> baiLans = new List<CheckBoxItem>()
            {
                new CheckBoxItem("A","A"), new CheckBoxItem("B","B"), new CheckBoxItem("C","C"), new CheckBoxItem("D","D"),
                new CheckBoxItem("E","E"), new CheckBoxItem("F","F"), new CheckBoxItem("G","G"), new CheckBoxItem("H","H"),
                new CheckBoxItem("I","I"), new CheckBoxItem("J","J"), new CheckBoxItem("K","K"), new CheckBoxItem("L","L"),
                new CheckBoxItem("M","M"), new CheckBoxItem("N","N"), new CheckBoxItem("O","O"), new CheckBoxItem("P","P"),
                new CheckBoxItem("Q","Q"), new CheckBoxItem("R","R"), new CheckBoxItem("S","S"), new CheckBoxItem("T","T"),
                new CheckBoxItem("U","U"), new CheckBoxItem("V","V"), new CheckBoxItem("W","W"), new CheckBoxItem("X","X"),
                new CheckBoxItem("Y","Y"), new CheckBoxItem("Z","Z"),
            };

            return baiLans;
        }

        public static List<CheckBoxItem> GetDocToList()
        {
            StreamReader sr = new StreamReader(AppDomain.CurrentDomain.BaseDirectory + "/DataJson/Doc.json");
            string jsonText = sr.ReadToEnd();
            return JsonConvert.DeserializeObject<List<CheckBoxItem>>(jsonText);
        }

        public static List<CheckBoxItem> GetVoiceToList()
        {
            StreamReader sr = new StreamReader(AppDomain.CurrentDomain.BaseDirectory + "/DataJson/VoiceSuperTo.json");
            string jsonText = sr.ReadToEnd();
            return JsonConvert.DeserializeObject<List<CheckBoxItem>>(jsonText);
        }

        /// <summary>
        /// Voice.json holds groups, each with a Value and a DataBeans list. The DataBeans of every
        /// group whose Value equals key are flattened into name and value items. No match, an empty
        /// array or a null file gives an empty list, and key must not be null because Equals is
        /// called on it.
        /// </summary>
        public static List<CheckBoxItem> GetVoiceList(string key)
        {
            StreamReader sr = new StreamReader(AppDomain.CurrentDomain.BaseDirectory + "/DataJson/Voice.json");
            string jsonText = sr.ReadToEnd();
            List<CheckBoxItem> baiLans = new List<CheckBoxItem>();
            List<FentaLia.Model.VoiceBean> voiceList = JsonConvert.DeserializeObject<List<FentaLia.Model.VoiceBean>>(jsonText);

            if(voiceList != null && voiceList.Count > 0 )
            {
                foreach(var language in voiceList)
                {
                    // The loop does not stop at the first match, so groups that share a Value have
                    // their items joined in file order.
                    if(key.Equals(language.Value))
                    {
                        foreach(var item in language.DataBeans)
                        {
                            baiLans.Add(new CheckBoxItem(item.Name, item.Value));
                        }
                    }
                }
            }

            return baiLans;
        }

        /// <summary>
        /// recordType values 0 to 3 pick fixed sets, each starting with an entry of value "0". Set
        /// 3 joins the items of sets 0, 1 and 2 except the one with value "34". Any other
        /// recordType returns a single item whose value is that number as text, so 7 gives one
        /// entry with value "7".
        /// </summary>
        public static List<CheckBoxItem> GetSearchList(int recordType)
        {
            List<CheckBoxItem> baiLans = new List<CheckBoxItem>();
            if (recordType == 0)
            {
                baiLans.Add(new CheckBoxItem("全部","0"));
                baiLans.Add(new CheckBoxItem("AI同传Pro", "34"));
                baiLans.Add(new CheckBoxItem("超精同传", "1"));
                baiLans.Add(new CheckBoxItem("高精同传", "2"));
                baiLans.Add(new CheckBoxItem("语音识别", "4"));
                baiLans.Add(new CheckBoxItem("双语同传", "18"));
            }
            else if (recordType == 1)
            {
                baiLans.Add(new CheckBoxItem("全部", "0"));
                baiLans.Add(new CheckBoxItem("直播翻译", "16"));
                baiLans.Add(new CheckBoxItem("耳机翻译", "17"));
            }
            else if (recordType == 2)
            {
                baiLans.Add(new CheckBoxItem("全部", "0"));
                baiLans.Add(new CheckBoxItem("普通模式", "20"));
                baiLans.Add(new CheckBoxItem("同传模式", "19"));
            }
            else if (recordType == 3)
            {
                baiLans.Add(new CheckBoxItem("全部", "0"));
                baiLans.Add(new CheckBoxItem("超精同传", "1"));
                baiLans.Add(new CheckBoxItem("高精同传", "2"));
                baiLans.Add(new CheckBoxItem("语音识别", "4"));
                baiLans.Add(new CheckBoxItem("直播翻译", "16"));
                baiLans.Add(new CheckBoxItem("耳机翻译", "17"));
                baiLans.Add(new CheckBoxItem("双语同传", "18"));
                baiLans.Add(new CheckBoxItem("同传模式", "19"));
                baiLans.Add(new CheckBoxItem("普通模式", "20"));
            }
            else
            {
                // Unlike the first entry of every other branch, this item's value is recordType
                // itself rather than "0".
                baiLans.Add(new CheckBoxItem("全部", recordType.ToString()));
            }

            return baiLans;
        }
    }
}
