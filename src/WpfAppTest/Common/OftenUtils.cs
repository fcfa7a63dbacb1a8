/*
 * Static helpers for a WPF client. Fixed option lists and JSON-backed lists of CheckBoxItem
 * (display text, value) feed the pickers, and audio-device lists come from NAudio's Windows
 * endpoint enumeration. Another group reads the stored user record through UserManager on a
 * thread-pool task and answers login, binding, token, id and balance questions; GetUserInfo
 * refreshes that record from the server. GetPostage and GetHighModel write server results into the
 * app settings that GetBaseUrl and its siblings read through SettingTagUtils. getCountryList fills
 * the static CountryDic, so getRegular only works after it has run. The async void methods cannot
 * be awaited, so callers get no completion signal and none of their exceptions.
 */
using Newtonsoft.Json;
using QRCoder;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WpfAppTest.Contant;
using WpfAppTest.HttpUtis;
using WpfAppTest.Model;
using WpfAppTest.dialog;
using FentaLia.Sqlite;
using FentaLia.SqliteBean;
using FentaLia.Model;
using NAudio.CoreAudioApi;
using NAudio.Wave;

namespace WpfAppTest.Common
{
    /// <summary>
    /// Every member is static and CountryDic is the only shared state, so callers use the class
    /// without an instance.
    /// </summary>
    class OftenUtils
    {
        /**
         * 0 麦克语言
         */
        public static List<CheckBoxItem> getVoiceList()
        {
            // Display text and value are the same string, so the value a caller receives is the
            // visible label itself; renaming an entry also changes the value.
            List<CheckBoxItem> lanList = new()
            {
                new CheckBoxItem("麦克风", "麦克风"),
                new CheckBoxItem("系统", "系统")
            };
            return lanList;

        }

        /**
         * 0 展示语言
         */
        public static List<CheckBoxItem> getShowLan()
        {
            // Same label-equals-value pattern as getVoiceList; each call returns a fresh list of
            // three entries.
            List<CheckBoxItem> lanList = new()
            {
                new CheckBoxItem("原文译文", "原文译文"),
                new CheckBoxItem("仅译文", "仅译文"),
                new CheckBoxItem("仅原文", "仅原文"),
            };
            return lanList;

        }

        /**
         * 3 翻译模式
         */
        public static List<CheckBoxItem> getAiMeetModel()
        {
            // Two entries whose values are their labels, so code comparing against the value must
            // use the exact label text.
            List<CheckBoxItem> modelList = new()
            {
                new CheckBoxItem("普通模式", "普通模式"),
                new CheckBoxItem("同传模式", "同传模式"),

            };

            return modelList;

        }

        /**
        * 0 字体大小
        */
        public static List<CheckBoxItem> getFontSizeList()
        {
            // Sizes are strings in both text and value, so a caller must parse the value to get a
            // number.
            List<CheckBoxItem> modelList = new()
            {
                new CheckBoxItem("14", "14"),
                new CheckBoxItem("16", "16"),
                new CheckBoxItem("20", "20"),
                new CheckBoxItem("24", "24"),

            };

            return modelList;
        }

        /**
        * 4 字幕语言
        */
        public static List<CheckBoxItem> getFontLanList()
        {
            // Holds a single entry, so a picker bound to it offers exactly one choice.
            List<CheckBoxItem> modelList = new()
            {
                new CheckBoxItem("简体中文", "简体中文"),

            };

            return modelList;
        }

        /**
        * 0 图片语言
        */
        public static List<CheckBoxItem> getImageTranslate(Boolean isFrom)
        {
            // A new list is built on every call, so a caller may add to or reorder its copy
            // without affecting later calls.
            List<CheckBoxItem> lanList = new List<CheckBoxItem>();
            // With isFrom true the list has 20 entries and "auto" is at index 0; with false it has
            // 19 and "zh" is first, so the same language has a different index in the source and
            // target lists.
            if (isFrom)
            {
                lanList.Add(new CheckBoxItem("自动检测", "auto"));
            }
            // Values are short codes handed on as they stand; the same language uses the same code
            // here and in getDocumentTranslate, for example "jp" for Japanese and "kor" for Korean
            // in both.
            lanList.Add(new CheckBoxItem("中文", "zh"));
            lanList.Add(new CheckBoxItem("英文", "en"));
            lanList.Add(new CheckBoxItem("日语", "jp"));
            lanList.Add(new CheckBoxItem("韩语", "kor"));
            lanList.Add(new CheckBoxItem("法语", "fra"));
            lanList.Add(new CheckBoxItem("德语", "de"));
            lanList.Add(new CheckBoxItem("意大利语", "it"));
            lanList.Add(new CheckBoxItem("西班牙语", "spa"));
            lanList.Add(new CheckBoxItem("俄语", "ru"));
            lanList.Add(new CheckBoxItem("荷兰语", "nl"));
            lanList.Add(new CheckBoxItem("马来语", "may"));
            lanList.Add(new CheckBoxItem("丹麦语", "dan"));
            lanList.Add(new CheckBoxItem("瑞典语", "swe"));
            lanList.Add(new CheckBoxItem("印尼语", "id"));
            lanList.Add(new CheckBoxItem("波兰语", "pl"));
            lanList.Add(new CheckBoxItem("罗马尼亚语", "rom"));
            lanList.Add(new CheckBoxItem("土耳其语", "tr"));
            lanList.Add(new CheckBoxItem("希腊语", "el"));
            lanList.Add(new CheckBoxItem("匈牙利语", "hu"));
            return lanList;
        }

        /**
        * 0 文档语言
        */
        public static List<CheckBoxItem> getDocumentTranslate(Boolean isFrom)
        {
            // A new list is built on each call; 200 languages follow, plus "auto" when isFrom is
            // true, so the source list has 201 entries and the target list 200.
            List<CheckBoxItem> lanList = new List<CheckBoxItem>();
            // Only the source side gets "auto", which shifts every later index by one compared
            // with the target list.
            if (isFrom)
            {
                lanList.Add(new CheckBoxItem("自动检测", "auto"));
            }
            // Entries appear in insertion order, so the picker shows them in this sequence, and
            // moving a line changes the index of every entry after it.
            lanList.Add(new CheckBoxItem("阿拉伯语", "ara"));
            lanList.Add(new CheckBoxItem("爱尔兰语", "gle"));
            lanList.Add(new CheckBoxItem("奥克语", "oci"));
            lanList.Add(new CheckBoxItem("阿尔巴尼亚语", "alb"));
            lanList.Add(new CheckBoxItem("阿尔及利亚阿拉伯语", "arq"));
            lanList.Add(new CheckBoxItem("阿肯语", "aka"));
            lanList.Add(new CheckBoxItem("阿拉贡语", "arg"));
            lanList.Add(new CheckBoxItem("阿姆哈拉语", "amh"));
            lanList.Add(new CheckBoxItem("阿萨姆语", "asm"));
            lanList.Add(new CheckBoxItem("艾马拉语", "aym"));
            lanList.Add(new CheckBoxItem("阿塞拜疆语", "aze"));
            lanList.Add(new CheckBoxItem("阿斯图里亚斯语", "ast"));
            lanList.Add(new CheckBoxItem("奥塞梯语", "oss"));
            lanList.Add(new CheckBoxItem("爱沙尼亚语", "est"));
            lanList.Add(new CheckBoxItem("奥杰布瓦语", "oji"));
            lanList.Add(new CheckBoxItem("奥里亚语", "ori"));
            lanList.Add(new CheckBoxItem("奥罗莫语", "orm"));
            lanList.Add(new CheckBoxItem("波兰语", "pl"));
            lanList.Add(new CheckBoxItem("波斯语", "per"));
            lanList.Add(new CheckBoxItem("布列塔尼语", "bre"));
            lanList.Add(new CheckBoxItem("巴什基尔语", "bak"));
            lanList.Add(new CheckBoxItem("巴斯克语", "baq"));
            lanList.Add(new CheckBoxItem("巴西葡萄牙语", "pot"));
            lanList.Add(new CheckBoxItem("白俄罗斯语", "bel"));
            lanList.Add(new CheckBoxItem("柏柏尔语", "ber"));
            lanList.Add(new CheckBoxItem("邦板牙语", "pam"));
            lanList.Add(new CheckBoxItem("保加利亚语", "bul"));
            lanList.Add(new CheckBoxItem("北方萨米语", "sme"));
            lanList.Add(new CheckBoxItem("北索托语", "ped"));
            lanList.Add(new CheckBoxItem("本巴语", "bem"));
            lanList.Add(new CheckBoxItem("比林语", "bli"));
            lanList.Add(new CheckBoxItem("比斯拉马语", "bis"));
            lanList.Add(new CheckBoxItem("俾路支语", "bal"));
            lanList.Add(new CheckBoxItem("冰岛语", "ice"));
            lanList.Add(new CheckBoxItem("波斯尼亚语", "bos"));
            lanList.Add(new CheckBoxItem("博杰普尔语", "bho"));
            lanList.Add(new CheckBoxItem("楚瓦什语", "chv"));
            lanList.Add(new CheckBoxItem("聪加语", "tso"));
            lanList.Add(new CheckBoxItem("丹麦语", "dan"));
            lanList.Add(new CheckBoxItem("德语", "de"));
            lanList.Add(new CheckBoxItem("鞑靼语", "tat"));
            lanList.Add(new CheckBoxItem("掸语", "sha"));
            lanList.Add(new CheckBoxItem("德顿语", "tet"));
            lanList.Add(new CheckBoxItem("迪维希语", "div"));
            lanList.Add(new CheckBoxItem("低地德语", "log"));
            lanList.Add(new CheckBoxItem("俄语", "ru"));
            lanList.Add(new CheckBoxItem("法语", "fra"));
            lanList.Add(new CheckBoxItem("菲律宾语", "fil"));
            lanList.Add(new CheckBoxItem("芬兰语", "fin"));
            lanList.Add(new CheckBoxItem("梵语", "san"));
            lanList.Add(new CheckBoxItem("弗留利语", "fri"));
            lanList.Add(new CheckBoxItem("富拉尼语", "ful"));
            lanList.Add(new CheckBoxItem("法罗语", "fao"));
            lanList.Add(new CheckBoxItem("盖尔语", "gla"));
            lanList.Add(new CheckBoxItem("刚果语", "kon"));
            lanList.Add(new CheckBoxItem("高地索布语", "ups"));
            lanList.Add(new CheckBoxItem("高棉语", "hkm"));
            lanList.Add(new CheckBoxItem("格陵兰语", "kal"));
            lanList.Add(new CheckBoxItem("格鲁吉亚语", "geo"));
            lanList.Add(new CheckBoxItem("古吉拉特语", "guj"));
            lanList.Add(new CheckBoxItem("古希腊语", "gra"));
            lanList.Add(new CheckBoxItem("古英语", "eno"));
            lanList.Add(new CheckBoxItem("瓜拉尼语", "grn"));
            lanList.Add(new CheckBoxItem("韩语", "kor"));
            lanList.Add(new CheckBoxItem("荷兰语", "nl"));
            lanList.Add(new CheckBoxItem("胡帕语", "hup"));
            lanList.Add(new CheckBoxItem("哈卡钦语", "hak"));
            lanList.Add(new CheckBoxItem("海地语", "ht"));
            lanList.Add(new CheckBoxItem("豪萨语", "hau"));
            lanList.Add(new CheckBoxItem("黑山语", "mot"));
            lanList.Add(new CheckBoxItem("吉尔吉斯语", "kir"));
            lanList.Add(new CheckBoxItem("加利西亚语", "glg"));
            lanList.Add(new CheckBoxItem("加拿大法语", "frn"));
            lanList.Add(new CheckBoxItem("加泰罗尼亚语", "cat"));
            lanList.Add(new CheckBoxItem("捷克语", "cs"));
            lanList.Add(new CheckBoxItem("卡拜尔语", "kab"));
            lanList.Add(new CheckBoxItem("卡纳达语", "kan"));
            lanList.Add(new CheckBoxItem("卡努里语", "kau"));
            lanList.Add(new CheckBoxItem("卡舒比语", "kah"));
            lanList.Add(new CheckBoxItem("康瓦尔语", "cor"));
            lanList.Add(new CheckBoxItem("科萨语", "xho"));
            lanList.Add(new CheckBoxItem("科西嘉语", "cos"));
            lanList.Add(new CheckBoxItem("克里克语", "cre"));
            lanList.Add(new CheckBoxItem("克里米亚鞑靼语", "cri"));
            lanList.Add(new CheckBoxItem("克林贡语", "kli"));
            lanList.Add(new CheckBoxItem("克罗地亚语", "hrv"));
            lanList.Add(new CheckBoxItem("克丘亚语", "que"));
            lanList.Add(new CheckBoxItem("克什米尔语", "kas"));
            lanList.Add(new CheckBoxItem("孔卡尼语", "kok"));
            lanList.Add(new CheckBoxItem("库尔德语", "kur"));
            lanList.Add(new CheckBoxItem("拉丁语", "lat"));
            lanList.Add(new CheckBoxItem("老挝语", "lao"));
            lanList.Add(new CheckBoxItem("罗马尼亚语", "rom"));
            lanList.Add(new CheckBoxItem("拉特加莱语", "lag"));
            lanList.Add(new CheckBoxItem("拉脱维亚语", "lav"));
            lanList.Add(new CheckBoxItem("林堡语", "lim"));
            lanList.Add(new CheckBoxItem("林加拉语", "lin"));
            lanList.Add(new CheckBoxItem("卢干达语", "lug"));
            lanList.Add(new CheckBoxItem("卢森堡语", "ltz"));
            lanList.Add(new CheckBoxItem("卢森尼亚语", "ruy"));
            lanList.Add(new CheckBoxItem("卢旺达语", "kin"));
            lanList.Add(new CheckBoxItem("立陶宛语", "lit"));
            lanList.Add(new CheckBoxItem("罗曼什语", "roh"));
            lanList.Add(new CheckBoxItem("罗姆语", "ro"));
            lanList.Add(new CheckBoxItem("逻辑语", "loj"));
            lanList.Add(new CheckBoxItem("马来语", "may"));
            lanList.Add(new CheckBoxItem("缅甸语", "bur"));
            lanList.Add(new CheckBoxItem("马拉地语", "mar"));
            lanList.Add(new CheckBoxItem("马拉加斯语", "mg"));
            lanList.Add(new CheckBoxItem("马拉雅拉姆语", "mal"));
            lanList.Add(new CheckBoxItem("马其顿语", "mac"));
            lanList.Add(new CheckBoxItem("马绍尔语", "mah"));
            lanList.Add(new CheckBoxItem("迈蒂利语", "mai"));
            lanList.Add(new CheckBoxItem("曼克斯语", "glv"));
            lanList.Add(new CheckBoxItem("毛里求斯克里奥尔语", "mau"));
            lanList.Add(new CheckBoxItem("毛利语", "mao"));
            lanList.Add(new CheckBoxItem("孟加拉语", "ben"));
            lanList.Add(new CheckBoxItem("马耳他语", "mlt"));
            lanList.Add(new CheckBoxItem("苗语", "hmn"));
            lanList.Add(new CheckBoxItem("挪威语", "nor"));
            lanList.Add(new CheckBoxItem("那不勒斯语", "nea"));
            lanList.Add(new CheckBoxItem("南恩德贝莱语", "nbl"));
            lanList.Add(new CheckBoxItem("南非荷兰语", "afr"));
            lanList.Add(new CheckBoxItem("南索托语", "sot"));
            lanList.Add(new CheckBoxItem("尼泊尔语", "nep"));
            lanList.Add(new CheckBoxItem("葡萄牙语", "pt"));
            lanList.Add(new CheckBoxItem("旁遮普语", "pan"));
            lanList.Add(new CheckBoxItem("帕皮阿门托语", "pap"));
            lanList.Add(new CheckBoxItem("普什图语", "pus"));
            lanList.Add(new CheckBoxItem("齐切瓦语", "nya"));
            lanList.Add(new CheckBoxItem("契维语", "twi"));
            lanList.Add(new CheckBoxItem("切罗基语", "chr"));
            lanList.Add(new CheckBoxItem("日语", "jp"));
            lanList.Add(new CheckBoxItem("瑞典语", "swe"));
            lanList.Add(new CheckBoxItem("萨丁尼亚语", "srd"));
            lanList.Add(new CheckBoxItem("萨摩亚语", "sm"));
            lanList.Add(new CheckBoxItem("塞尔维亚-克罗地亚语", "sec"));
            lanList.Add(new CheckBoxItem("塞尔维亚语", "srp"));
            lanList.Add(new CheckBoxItem("桑海语", "sol"));
            lanList.Add(new CheckBoxItem("僧伽罗语", "sin"));
            lanList.Add(new CheckBoxItem("世界语", "epo"));
            lanList.Add(new CheckBoxItem("书面挪威语", "nob"));
            lanList.Add(new CheckBoxItem("斯洛伐克语", "sk"));
            lanList.Add(new CheckBoxItem("斯洛文尼亚语", "slo"));
            lanList.Add(new CheckBoxItem("斯瓦希里语", "swa"));
            lanList.Add(new CheckBoxItem("索马里语", "som"));
            lanList.Add(new CheckBoxItem("塞尔维亚语（西里尔）", "src"));
            lanList.Add(new CheckBoxItem("泰语", "th"));
            lanList.Add(new CheckBoxItem("土耳其语", "tr"));
            lanList.Add(new CheckBoxItem("塔吉克语", "tgk"));
            lanList.Add(new CheckBoxItem("泰米尔语", "tam"));
            lanList.Add(new CheckBoxItem("他加禄语", "tgl"));
            lanList.Add(new CheckBoxItem("提格利尼亚语", "tir"));
            lanList.Add(new CheckBoxItem("泰卢固语", "tel"));
            lanList.Add(new CheckBoxItem("突尼斯阿拉伯语", "tua"));
            lanList.Add(new CheckBoxItem("土库曼语", "tuk"));
            lanList.Add(new CheckBoxItem("乌克兰语", "ukr"));
            lanList.Add(new CheckBoxItem("瓦隆语", "wln"));
            lanList.Add(new CheckBoxItem("威尔士语", "wel"));
            lanList.Add(new CheckBoxItem("文达语", "ven"));
            lanList.Add(new CheckBoxItem("沃洛夫语", "wol"));
            lanList.Add(new CheckBoxItem("乌尔都语", "urd"));
            lanList.Add(new CheckBoxItem("西班牙语", "spa"));
            lanList.Add(new CheckBoxItem("希伯来语", "heb"));
            lanList.Add(new CheckBoxItem("希腊语", "el"));
            lanList.Add(new CheckBoxItem("匈牙利语", "hu"));
            lanList.Add(new CheckBoxItem("西弗里斯语", "fry"));
            lanList.Add(new CheckBoxItem("西里西亚语", "sil"));
            lanList.Add(new CheckBoxItem("希利盖农语", "hil"));
            lanList.Add(new CheckBoxItem("下索布语", "los"));
            lanList.Add(new CheckBoxItem("夏威夷语", "haw"));
            lanList.Add(new CheckBoxItem("新挪威语", "nno"));
            lanList.Add(new CheckBoxItem("西非书面语", "nqo"));
            lanList.Add(new CheckBoxItem("信德语", "snd"));
            lanList.Add(new CheckBoxItem("修纳语", "sna"));
            lanList.Add(new CheckBoxItem("宿务语", "ceb"));
            lanList.Add(new CheckBoxItem("叙利亚语", "syr"));
            lanList.Add(new CheckBoxItem("巽他语", "sun"));
            lanList.Add(new CheckBoxItem("英语", "en"));
            lanList.Add(new CheckBoxItem("印地语", "hi"));
            lanList.Add(new CheckBoxItem("印尼语", "id"));
            lanList.Add(new CheckBoxItem("意大利语", "it"));
            lanList.Add(new CheckBoxItem("越南语", "vie"));
            lanList.Add(new CheckBoxItem("意第绪语", "yid"));
            lanList.Add(new CheckBoxItem("因特语", "ina"));
            lanList.Add(new CheckBoxItem("亚齐语", "ach"));
            lanList.Add(new CheckBoxItem("印古什语", "ing"));
            lanList.Add(new CheckBoxItem("伊博语", "ibo"));
            lanList.Add(new CheckBoxItem("伊多语", "ido"));
            lanList.Add(new CheckBoxItem("约鲁巴语", "yor"));
            lanList.Add(new CheckBoxItem("亚美尼亚语", "arm"));
            lanList.Add(new CheckBoxItem("伊努克提图特语", "iku"));
            // The four Chinese variants each carry a distinct code ("zh", "cht", "wyw", "yue"), so
            // they are separate choices rather than one language.
            lanList.Add(new CheckBoxItem("中文(简体)", "zh"));
            lanList.Add(new CheckBoxItem("中文(繁体)", "cht"));
            lanList.Add(new CheckBoxItem("中文(文言文)", "wyw"));
            lanList.Add(new CheckBoxItem("中文(粤语)", "yue"));
            lanList.Add(new CheckBoxItem("扎扎其语", "zaz"));
            lanList.Add(new CheckBoxItem("中古法语", "frm"));
            lanList.Add(new CheckBoxItem("祖鲁语", "zul"));
            lanList.Add(new CheckBoxItem("爪哇语", "jav"));


            return lanList;
        }

        /**
        * 快捷键
        */
        public static List<CheckBoxItem> getModifierKeyList()
        {
            // The five values match the member names of WPF's ModifierKeys enumeration, with
            // "None" first.
            List<CheckBoxItem> lanList = new List<CheckBoxItem>
            {
                new CheckBoxItem("None", "None"),
                new CheckBoxItem("Alt", "Alt"),
                new CheckBoxItem("Control", "Control"),
                new CheckBoxItem("Shift", "Shift"),
                new CheckBoxItem("Windows", "Windows")
            };


            return lanList;
        }

        public static List<CheckBoxItem> getKeyList()
        {
            // Letters A to Z, 26 entries, each using the letter as both label and value.
            List<CheckBoxItem> lanList = new List<CheckBoxItem>
            {
                new CheckBoxItem("A", "A"),
                new CheckBoxItem("B", "B"),
                new CheckBoxItem("C", "C"),
                new CheckBoxItem("D", "D"),
                new CheckBoxItem("E", "E"),
                new CheckBoxItem("F", "F"),
                new CheckBoxItem("G", "G"),
                new CheckBoxItem("H", "H"),
                new CheckBoxItem("I", "I"),
                new CheckBoxItem("J", "J"),
                new CheckBoxItem("K", "K"),
                new CheckBoxItem("L", "L"),
                new CheckBoxItem("M", "M"),
                new CheckBoxItem("N", "N"),
                new CheckBoxItem("O", "O"),
                new CheckBoxItem("P", "P"),
                new CheckBoxItem("Q", "Q"),
                new CheckBoxItem("R", "R"),
                new CheckBoxItem("S", "S"),
                new CheckBoxItem("T", "T"),
                new CheckBoxItem("U", "U"),
                new CheckBoxItem("V", "V"),
                new CheckBoxItem("W", "W"),
                new CheckBoxItem("X", "X"),
                new CheckBoxItem("Y", "Y"),
                new CheckBoxItem("Z", "Z"),
            };

            return lanList;
        }

        /**
        * 国家
        */
        private static Dictionary<string, string> CountryDic = new Dictionary<string, string>();

        /// <summary>
        /// Rebuilds both the returned list and the static CountryDic from Json/country.json under
        /// the application base directory; getRegular depends on this having run.
        /// </summary>
        public static List<CheckBoxItem> getCountryList()
        {
            // A missing file makes the StreamReader constructor throw, and the exception is not
            // caught here.
            StreamReader sr = new StreamReader(AppDomain.CurrentDomain.BaseDirectory + "/Json/country.json");
            // The map is emptied before refilling, so calling this method again does not fail on
            // names added by an earlier load.
            CountryDic.Clear();
            // DeserializeObject returns null when the file holds a JSON null, which the following
            // check turns into an empty list and an empty map.
            List<CountryItem> countryItems = JsonConvert.DeserializeObject<List<CountryItem>>(sr.ReadToEnd());
            List<CheckBoxItem> list = new List<CheckBoxItem>();
            if (countryItems != null && countryItems.Count > 0)
            {
                foreach (CountryItem item in countryItems)
                {
                    // The picker gets the country name as text and the Number field as value; the
                    // Regular field is not in the item and is kept only in CountryDic.
                    list.Add(new CheckBoxItem(item.Name, item.Number));
                    // Dictionary.Add throws ArgumentException if the file lists the same Name
                    // twice, which ends the load partway with the earlier entries already in the
                    // map.
                    CountryDic.Add(item.Name, item.Regular);
                }

            }
            return list;
        }

        /// <summary>
        /// Looks up the pattern by the display name, not by the Number value the picker returns.
        /// </summary>
        public static string getRegular(string name)
        {
            // The indexer throws KeyNotFoundException when the name is absent, for example before
            // getCountryList has been called.
            return CountryDic[name];
        }


        /// <summary>
        /// Regex.Match searches anywhere in str, so a pattern without ^ and $ succeeds on a partial
        /// match: "\d{3}" matches "ab123cd"; a null str makes Regex throw ArgumentNullException.
        /// </summary>
        public static bool isValidate(string str, string regular)
        {
            return Regex.Match(str, regular).Success;
        }

        /// <summary>
        /// Lists every active or unplugged endpoint, both capture and render, without the
        /// WaveIn/WaveOut cross-check used by the two methods below.
        /// </summary>
        public static List<CheckBoxItem> getAudioList()
        {
            List<CheckBoxItem> audioList = new List<CheckBoxItem>();
            MMDeviceEnumerator mMDeviceEnumerator = new MMDeviceEnumerator();
            MMDeviceCollection obtainedSharesDevice = mMDeviceEnumerator.EnumerateAudioEndPoints(DataFlow.All, DeviceState.Active | DeviceState.Unplugged);
            foreach (var device in obtainedSharesDevice)
            {
                // The value is DeviceFriendlyName, the adapter-level name, so several endpoints on
                // one adapter can share a value; the other device lists use ID instead.
                audioList.Add(new CheckBoxItem(device.FriendlyName, device.DeviceFriendlyName));
            }
            return audioList;
        }

        /// <summary>
        /// For each WaveIn device index it adds the first endpoint whose FriendlyName starts with
        /// that device's ProductName, joining the WaveIn numbering to endpoint IDs.
        /// </summary>
        public static List<CheckBoxItem> GetInDeviceList()
        {
            List<CheckBoxItem> deviceList = new List<CheckBoxItem>();
            //枚举所有音频捕获设备 (麦克风)
            MMDeviceEnumerator mMDeviceEnumerator = new MMDeviceEnumerator();
            // The endpoint set spans DataFlow.All, so a render endpoint whose name shares the
            // prefix could be chosen for a WaveIn device.
            MMDeviceCollection obtainedSharesDevice = mMDeviceEnumerator.EnumerateAudioEndPoints(DataFlow.All, DeviceState.Active | DeviceState.Unplugged);
            // The outer loop runs over WaveIn.DeviceCount, so the list has at most that many
            // entries, and fewer when no endpoint name matches a ProductName.
            for (int n = 0; n < WaveIn.DeviceCount; n++)
            {
                WaveInCapabilities wic = WaveIn.GetCapabilities(n);
                foreach (MMDevice device in obtainedSharesDevice)
                {
                    try
                    {
                        // A prefix match lets a short ProductName line up with a longer endpoint
                        // name; the same endpoint can be added twice if two ProductNames are
                        // prefixes of it.
                        if (device.FriendlyName.StartsWith(wic.ProductName))
                        {
                            // The value is the endpoint ID string, which callers can use to find
                            // the MMDevice again.
                            deviceList.Add(new CheckBoxItem(device.FriendlyName, device.ID));
                            // Stopping at the first match keeps each WaveIn device to one entry
                            // even when several endpoints share its prefix.
                            break;
                        }
                    }
                    catch (Exception)
                    {

                    }
                }
            }
            return deviceList;
        }


        /// <summary>
        /// Same prefix matching as GetInDeviceList, but over WaveOut devices and only render
        /// endpoints.
        /// </summary>
        public static List<CheckBoxItem> GetOutDeviceList()
        {
            List<CheckBoxItem> deviceList = new List<CheckBoxItem>();
            //枚举所有音频播放设备 (系统)
            MMDeviceEnumerator mMDeviceEnumerator = new MMDeviceEnumerator();
            // Restricting to DataFlow.Render keeps capture endpoints out of the candidates here.
            MMDeviceCollection obtainedSharesDevice = mMDeviceEnumerator.EnumerateAudioEndPoints(DataFlow.Render, DeviceState.Active | DeviceState.Unplugged);
            for (int n = 0; n < WaveOut.DeviceCount; n++)
            {
                WaveOutCapabilities wic = WaveOut.GetCapabilities(n);
                foreach (MMDevice device in obtainedSharesDevice)
                {
                    try
                    {
                        // An exception while reading an endpoint's name is swallowed, so that
                        // endpoint is skipped and the loop moves on.
                        if (device.FriendlyName.StartsWith(wic.ProductName))
                        {
                            deviceList.Add(new CheckBoxItem(device.FriendlyName, device.ID));
                            break;
                        }
                    }
                    catch (Exception)
                    {

                    }
                }
            }
            return deviceList;
        }

        /// <summary>
        /// 秒数转换时分秒
        /// </summary>
        /// <param name="duration"></param>
        /// <returns></returns>
        public static string sec_to_hms(int duration)
        {
            // Only the Hours, Minutes and Seconds parts of the TimeSpan are used, so whole days
            // drop out: 90061 seconds is 1 day 1:01:01 and gives "01:01:01".
            TimeSpan ts = new TimeSpan(0, 0, Convert.ToInt32(duration));
            string dt = "";
            // For non-negative input exactly one of the three branches applies; 3725 seconds gives
            // Hours 1, Minutes 2, Seconds 5 and so "01:02:05".
            if (ts.Hours > 0)
            {
                dt = string.Format("{0:00}", ts.Hours) + ":" + string.Format("{0:00}", ts.Minutes) + ":" + string.Format("{0:00}", ts.Seconds);
            }
            // 125 seconds gives Hours 0, Minutes 2, Seconds 5, so "00:02:05".
            if (ts.Hours == 0 && ts.Minutes > 0)
            {
                dt = "00" + ":" + string.Format("{0:00}", ts.Minutes) + ":" + string.Format("{0:00}", ts.Seconds);
            }
            // 45 seconds gives "00:00:45"; every branch produces the same hh:mm:ss shape.
            if (ts.Hours == 0 && ts.Minutes == 0)
            {
                dt = "00" + ":00:" + string.Format("{0:00}", ts.Seconds);
            }

            return dt;
        }

        /// <summary>
        /// Maps type 1 to 7 to fixed brushes; any other value gets the same brush as type 1.
        /// </summary>
        public static Brush GetColorBrush(int type)
        {
            Brush brush = null;
            // Each call creates a new BrushConverter and a new brush, so the returned brushes are
            // not shared between callers.
            switch (type)
            {
                case 1:
                    brush = new BrushConverter().ConvertFromString("#DEDEDE") as SolidColorBrush;
                    break;
                case 2:
                    brush = new BrushConverter().ConvertFromString("#77B971") as SolidColorBrush;
                    break;
                case 3:
                    brush = new BrushConverter().ConvertFromString("#E9C686") as SolidColorBrush;
                    break;
                case 4:
                    brush = new BrushConverter().ConvertFromString("#6CBAF6") as SolidColorBrush;
                    break;
                case 5:
                    brush = new BrushConverter().ConvertFromString("#785FE2") as SolidColorBrush;
                    break;
                case 6:
                    brush = new BrushConverter().ConvertFromString("#000000") as SolidColorBrush;
                    break;
                case 7:
                    brush = new BrushConverter().ConvertFromString("#FF2B49") as SolidColorBrush;
                    break;
                default:
                    brush = new BrushConverter().ConvertFromString("#DEDEDE") as SolidColorBrush;
                    break;

            }
            return brush;
        }

        /// <summary>
        /// Reads the base URL from the app settings under Config.BaseUrl; the value is whatever was
        /// last stored there.
        /// </summary>
        public static string GetBaseUrl()
        {
            return SettingTagUtils.GetKeyValue(Config.BaseUrl);
        }

        /// <summary>
        /// Settings read by key, like GetBaseUrl.
        /// </summary>
        public static string GetPlatform()
        {
            return SettingTagUtils.GetKeyValue(Config.Platform);
        }

        /// <summary>
        /// Settings read by key, like GetBaseUrl.
        /// </summary>
        public static string GetOsRegister()
        {
            return SettingTagUtils.GetKeyValue(Config.OsRegister);
        }

        /// <summary>
        /// 验证是否匹配正则
        /// </summary>
        /// <param name="str"></param>
        /// <param name="pattern"></param>
        /// <returns></returns>
        public static bool IsMate(string str, string pattern)
        {
            // Same unanchored Regex.Match check as isValidate.
            return Regex.Match(str, pattern).Success;
        }

        /// <summary>
        /// 清除数据
        /// </summary>
        public static async void ClearData()
        {
            // The record is read on a thread-pool task and assigned to the captured local; the
            // await makes that assignment visible before it is checked below.
            UserBean userData = null;
            await Task.Run(() => { userData = UserManager.Instance.GetBasicData(); });
            // With no stored user nothing is cleared.
            if (userData != null)
            {
                string userId = userData.UserId;
                // The arguments line up with the UpdateData call in GetUserInfo: Config.False
                // where that call passes Config.True, empty strings for the three text fields and
                // Config.False for every numeric field.
                await UserManager.Instance.ClearData(userId, Config.False, "", "", "", Config.False, Config.False, Config.False, Config.False, Config.False, Config.False, Config.False, Config.False);
            }
        }

        /// <summary>
        /// Fetches the postage list and caches it as JSON in the app settings under
        /// Config.PostageJson.
        /// </summary>
        public static async void GetPostage()
        {
            // Any exception from the request is not caught here and, because the method is async
            // void, does not reach the caller.
            BaseResponse<List<PostageBean>> bean = await HttpUtils.BaseGetAsync<List<PostageBean>>(HttpUrl.GetPostage, null, true, 30);
            if (bean != null && bean.IsSucceed)
            {
                if (bean.Result != null)
                {
                    List<PostageBean> list = bean.Result;
                    // A failed call or an empty list leaves the previously stored JSON unchanged
                    // rather than overwriting it.
                    if (list != null && list.Count > 0)
                    {
                        // Stored as a JSON string so later readers of Config.PostageJson have to
                        // deserialize it again.
                        string json = JsonUtils.ObjectToJson(list);
                        SettingTagUtils.UpdateAppConfig(Config.PostageJson, json);
                    }
                }
            }
        }

        /// <summary>
        /// 生成二维码
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static BitmapImage CreateQRCode(string url)
        {
            // Renders url into a QR code and returns it as a WPF BitmapImage.
            QRCodeGenerator qRCodeGenerator = new();
            // ECCLevel.L is the lowest error-correction level, which gives the smallest symbol for
            // a given text.
            QRCodeData qRCodeData = qRCodeGenerator.CreateQrCode(url, QRCodeGenerator.ECCLevel.L);
            QRCode qRCode = new(qRCodeData);
            // 5 pixels per module, black on white, no icon, and false for drawQuietZones so the
            // image has no white margin; the two icon numbers have no effect while the icon is
            // null.
            System.Drawing.Bitmap bitmap = qRCode.GetGraphic(5, System.Drawing.Color.Black, System.Drawing.Color.White, null, 15, 6, false);
            MemoryStream ms = new();
            // The System.Drawing bitmap is encoded as BMP bytes because BitmapImage loads from an
            // encoded stream, not from a GDI bitmap.
            bitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
            // GetBuffer returns the stream's backing array, which stays usable after Close.
            byte[] bytes = ms.GetBuffer();
            ms.Close();
            BitmapImage bitmapImage = new();
            bitmapImage.BeginInit();
            // The new stream is left open and owned by the BitmapImage; with the default cache
            // option WPF may read it after EndInit.
            bitmapImage.StreamSource = new MemoryStream(bytes);
            bitmapImage.EndInit();
            return bitmapImage;

        }

        /// <summary>
        /// 模式列表
        /// </summary>
        /// <returns></returns>
        public static List<CheckBoxItem> getModeList()
        {
            // Uses the same constant for label and value, so callers compare against Contants.High
            // or Contants.Super directly.
            List<CheckBoxItem> list = new List<CheckBoxItem>()
            {
                new CheckBoxItem(Contants.High, Contants.High),
                new CheckBoxItem(Contants.Super, Contants.Super)
            };
            return list;
        }

        /// <summary>
        /// 高级
        /// </summary>
        /// <returns></returns>
        public static List<LanSuperBean> getSuperFromList()
        {
            // This file and SuperTo.json deserialize to LanSuperBean, while the other language
            // files below deserialize straight into CheckBoxItem.
            StreamReader sr = new StreamReader(AppDomain.CurrentDomain.BaseDirectory + "/Json/SuperFrom.json");
            return JsonConvert.DeserializeObject<List<LanSuperBean>>(sr.ReadToEnd());
        }

        public static List<LanSuperBean> getSuperToList()
        {
            StreamReader sr = new StreamReader(AppDomain.CurrentDomain.BaseDirectory + "/Json/SuperTo.json");
            return JsonConvert.DeserializeObject<List<LanSuperBean>>(sr.ReadToEnd());
        }

        public static List<CheckBoxItem> getHighFromList()
        {
            StreamReader sr = new StreamReader(AppDomain.CurrentDomain.BaseDirectory + "/Json/HighFrom.json");
            // A missing file throws from the StreamReader constructor; a JSON null returns null
            // rather than an empty list.
            return JsonConvert.DeserializeObject<List<CheckBoxItem>>(sr.ReadToEnd());
        }

        public static List<CheckBoxItem> getHighToList()
        {
            StreamReader sr = new StreamReader(AppDomain.CurrentDomain.BaseDirectory + "/Json/HighTo.json");
            return JsonConvert.DeserializeObject<List<CheckBoxItem>>(sr.ReadToEnd());
        }

        public static List<CheckBoxItem> getDocFromList()
        {
            StreamReader sr = new StreamReader(AppDomain.CurrentDomain.BaseDirectory + "/Json/DocFrom.json");
            return JsonConvert.DeserializeObject<List<CheckBoxItem>>(sr.ReadToEnd());
        }

        public static List<CheckBoxItem> getDocToList()
        {
            StreamReader sr = new StreamReader(AppDomain.CurrentDomain.BaseDirectory + "/Json/DocTo.json");
            return JsonConvert.DeserializeObject<List<CheckBoxItem>>(sr.ReadToEnd());
        }

        /// <summary>
        /// 语音转写
        /// </summary>
        /// <returns></returns>
        public static List<CheckBoxItem> getVoiceToList()
        {
            // Read on each call with no caching, so edits to the file show up on the next call.
            StreamReader sr = new StreamReader(AppDomain.CurrentDomain.BaseDirectory + "/Json/VoiceSuperTo.json");
            return JsonConvert.DeserializeObject<List<CheckBoxItem>>(sr.ReadToEnd());
        }

        /// <summary>
        /// Returns the entries of every VoiceBean whose Value equals key, flattened into one list;
        /// with no match the list is empty.
        /// </summary>
        public static List<CheckBoxItem> getVoiceList(string key)
        {
            StreamReader sr = new StreamReader(AppDomain.CurrentDomain.BaseDirectory + "/Json/Voice.json");
            string json = sr.ReadToEnd();
            List<CheckBoxItem> resultList = new List<CheckBoxItem>();
            // A JSON null here makes the foreach below throw NullReferenceException.
            List<VoiceBean> voiceBeans = JsonConvert.DeserializeObject<List<VoiceBean>>(json);
            foreach (VoiceBean bean in voiceBeans)
            {
                // key.Equals is called on key, so a null key throws NullReferenceException; the
                // comparison is ordinal and case-sensitive.
                if (key.Equals(bean.Value))
                {
                    // A matching bean with a null DataBeans list would make the inner foreach
                    // throw.
                    List<VoiceBean.DataBean> list = bean.DataBeans;
                    foreach (VoiceBean.DataBean dataBean in list)
                    {
                        resultList.Add(new CheckBoxItem(dataBean.Name, dataBean.Value));
                    }
                }
            }

            return resultList;
        }

        /// <summary>
        /// Fetches the user profile and writes it into the local user record; it cannot be awaited,
        /// so a caller reading the record right after calling it may still see the old values.
        /// </summary>
        public static async void GetUserInfo()
        {
            // Exceptions are not caught here and, the method being async void, do not reach the
            // caller.
            BaseResponse<UserInfoBean> bean = await HttpUtils.BaseGetAsync<UserInfoBean>(HttpUrl.UserInfo, null, true, 30);
            if (bean != null && bean.IsSucceed)
            {
                UserInfoBean userBean = bean.Result;
                if (userBean != null)
                {
                    string userId = userBean.Id;
                    string avatar = userBean.Avatar;
                    string nickName = userBean.NickName;
                    // A null or empty ParentStudentCode is stored as "", which is what
                    // IsBindCodeAsync treats as unbound.
                    string parentStudentCode = "";
                    if (!string.IsNullOrEmpty(userBean.ParentStudentCode))
                    {
                        parentStudentCode = userBean.ParentStudentCode;
                    }
                    // Each value starts at zero and stays zero when the server omits the matching
                    // part, so missing tariffs are stored as 0 rather than keeping earlier values.
                    int type = 0;
                    double point = 0.0;
                    int duration = 0;
                    double residualPoint = userBean.ResidualPoint;
                    double highPoint = 0.0;
                    double superPoint = 0.0;
                    int highDays = 0;
                    int screenDays = 0;
                    // VipInfos supplies type, duration and point; the TariffInfos list supplies
                    // the four values below.
                    UserInfoBean.TariffInfo tariffInfo = userBean.VipInfos;
                    if (tariffInfo != null)
                    {
                        type = tariffInfo.Type;
                        duration = tariffInfo.Duration;
                        point = tariffInfo.Point;
                    }
                    List<UserInfoBean.TariffInfo> list = userBean.TariffInfos;
                    if (list != null && list.Count > 0)
                    {
                        foreach (UserInfoBean.TariffInfo info in list)
                        {
                            // Types 4 and 7 fill day counts and types 5 and 6 fill point values;
                            // any other type is ignored, and a later entry of the same type
                            // overwrites an earlier one.
                            if (info.Type == 4)
                            {
                                screenDays = info.Duration;
                            }
                            else if (info.Type == 5)
                            {
                                superPoint = info.Point;
                            }
                            else if (info.Type == 6)
                            {
                                highPoint = info.Point;
                            }
                            else if (info.Type == 7)
                            {
                                highDays = info.Duration;
                            }
                        }
                    }
                    // Config.True is written in the second position, the slot ClearData fills with
                    // Config.False.
                    await UserManager.Instance.UpdateData(userId, Config.True, avatar, nickName, parentStudentCode, type, point, duration, residualPoint, highPoint, superPoint, screenDays, highDays);
                }
            }
        }

        /// <summary>
        /// 是否有余额
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static async Task<bool> IsHaveMoney(int type)
        {
            UserBean userData = null;
            Boolean isHave = false;
            // The record read runs on a thread-pool task; the await makes the assignment to
            // userData visible before the checks below.
            await Task.Run(() => { userData = UserManager.Instance.GetBasicData(); });

            if (userData != null)
            {
                // ProvisionalPoint and ResidualPoint count for types 1 to 4 and for unlisted
                // types; type 5 counts only ResidualPoint.
                double eventPoint = userData.ProvisionalPoint;
                double pointTotal = userData.ResidualPoint;
                // Type 1 also accepts HighPoint or HighDays, so a user with both point totals at 0
                // but HighDays 2 gets true.
                if (type == 1)
                {
                    double highPoint = userData.HighPoint;
                    int highDays = userData.HighDays;
                    if (eventPoint > 0 || pointTotal > 0 || highPoint > 0 || highDays > 0)
                    {
                        isHave = true;
                    }
                }
                else if (type == 2)
                {
                    double superPoint = userData.SuperPoint;
                    if (eventPoint > 0 || pointTotal > 0 || superPoint > 0)
                    {
                        isHave = true;
                    }
                }
                else if (type == 3)
                {
                    int screenDays = userData.ScreenDays;
                    if (eventPoint > 0 || pointTotal > 0 || screenDays > 0)
                    {
                        isHave = true;
                    }
                }
                else if (type == 4)
                {
                    double highPoint = userData.HighPoint;
                    double superPoint = userData.SuperPoint;
                    if (eventPoint > 0 || pointTotal > 0 || highPoint > 0 || superPoint > 0)
                    {
                        isHave = true;
                    }
                }
                else if (type == 5)
                {
                    // Only the residual total counts for type 5, so ProvisionalPoint alone is not
                    // enough.
                    if (pointTotal > 0)
                    {
                        isHave = true;
                    }
                }
                else
                {

                    // Any other type, including 0 or negatives, falls back to the two shared
                    // totals.
                    if (eventPoint > 0 || pointTotal > 0)
                    {
                        isHave = true;
                    }
                }
            }
            return isHave;
        }

        /// <summary>
        /// 对字符串颜色转换
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public static Brush GetColorBrush(string color)
        {
            // ColorConverter accepts forms such as "#RRGGBB", "#AARRGGBB" or a named color; an
            // unparseable string throws instead of returning a default brush.
            return new SolidColorBrush((Color)ColorConverter.ConvertFromString(color));
        }

        /// <summary>
        /// Loads an image from a path or URI; on failure it logs and returns null, so callers must
        /// handle a null image.
        /// </summary>
        public static BitmapImage GetImgBitmap(string path)
        {
            try
            {
               
                    BitmapImage image = new BitmapImage();
                    image.BeginInit();
                    // RelativeOrAbsolute lets both absolute URIs and relative paths through; a
                    // malformed string throws here and is caught below.
                    image.UriSource = new Uri(path, UriKind.RelativeOrAbsolute);
                    // OnLoad makes WPF read the whole image during EndInit and then release the
                    // source, so a local file is not kept locked after loading.
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    // IgnoreImageCache forces a fresh read even when the same URI was loaded
                    // before, so a replaced file shows its new content.
                    image.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                    image.EndInit();
                    return image;
           
                
            }
            catch (Exception e)
            {
                // Logging goes through InsertLog, which is async void, so the method returns null
                // without waiting for the log write.
                OftenUtils.InsertLog("加载网络图片：",e.ToString());

                return null;
            }
        }

        /// <summary>
        /// Unlike GetImgBitmap this has no error handling: new Uri(path) throws for a relative
        /// path, and the exception reaches the caller.
        /// </summary>
        public static Brush GetImgBrush(string path)
        {
            ImageBrush imagebackground = new ImageBrush();
            imagebackground.ImageSource = new BitmapImage(new Uri(path));
            return imagebackground;
        }

        /// <summary>
        /// 高级模型是否自定义
        /// </summary>
        public static async void GetHighModel()
        {
            // Fetches the server config and stores its GjModel value in the app settings under
            // Config.HighModel.
            try
            {
                BaseResponse<ConfigBean> result = await HttpUtils.BaseGetAsync<ConfigBean>(HttpUrl.GetConfig, null, true, 30);
                if (result != null && result.IsSucceed)
                {
                    if (result.Result != null)
                    {
                        ConfigBean configBean = result.Result;
                        if (configBean != null)
                        {
                            // The value is stored with ToString(), so readers of Config.HighModel
                            // get text and must convert it back.
                            SettingTagUtils.UpdateAppConfig(Config.HighModel, configBean.GjModel.ToString());
                        }
                    }
                }

            }
            catch (Exception e)
            {
                // Any failure in the request or the settings write is logged and otherwise
                // ignored, leaving the previous setting in place.
                OftenUtils.InsertLog("发生异常", e.ToString());
            }
        }

        /// <summary>
        /// 吐司
        /// </summary>
        /// <param name="msg"></param>
        public static void ShowToast(string msg)
        {
            // Uses the shared TipsDialog instance, so every toast goes through the same dialog
            // object.
            TipsDialog.Instance.ShowDialog(msg);
        }

        public static void ShowToast(string msg, Window owner)
        {
            // Same as the one-argument overload but with the dialog attached to owner.
            TipsDialog.Instance.ShowDialog(msg, owner);
        }

        /// <summary>
        /// 日志
        /// </summary>
        public static async void InsertLog(string title, string desc)
        {
            // The local time is formatted to milliseconds ("yyyy-MM-dd HH:mm:ss.fff"); the method
            // is async void, so callers cannot wait for the write or see its errors.
            await LogManager.Instance.InsertLog(title, desc, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"), "", "", Contants.NormalLog);
        }

        /// <summary>
        /// 是否登陆
        /// </summary>
        public static async Task<bool> IsLoginAsync()
        {
            // False when there is no stored user; otherwise true only when IsLogin is exactly 1.
            UserBean userData = null;
            Boolean isLogin = false;
            // The stored record is read on a thread-pool task so the caller's thread is not
            // blocked by the read.
            await Task.Run(() => { userData = UserManager.Instance.GetBasicData(); });
            if (userData != null)
            {
                isLogin = userData.IsLogin == 1;
            }
            return isLogin;
        }


        /// <summary>
        /// 是否绑定
        /// </summary>
        public static async Task<bool> IsBindCodeAsync()
        {
            // True when the stored user has a non-empty ParentStudentCode; false with no record or
            // an empty code.
            UserBean userData = null;
            Boolean isBind = false;
            await Task.Run(() => { userData = UserManager.Instance.GetBasicData(); });
            if (userData != null)
            {
                string childCode = userData.ParentStudentCode;
                isBind = !string.IsNullOrEmpty(childCode);
            }
            return isBind;
        }

        /// <summary>
        /// 获取Token
        /// </summary>
        /// <returns></returns>
        public static async Task<string> GetTokenAsync()
        {
            // Returns "" only when there is no stored user; a record whose Token is null returns
            // null.
            UserBean userData = null;
            string token = "";
            await Task.Run(() => { userData = UserManager.Instance.GetBasicData(); });
            if (userData != null)
            {
                token = userData.Token;
            }
            return token;
        }

        /// <summary>
        /// 获取用户Id
        /// </summary>
        /// <returns></returns>
        public static async Task<string> GetUserIdAsync()
        {
            // Same pattern as GetTokenAsync: "" when no record exists, otherwise the stored UserId
            // as it is.
            UserBean userData = null;
            string userId = "";
            await Task.Run(() => { userData = UserManager.Instance.GetBasicData(); });
            if (userData != null)
            {
                userId = userData.UserId;
            }
            return userId;
        }

        public static async Task<bool> IsMicAsync()
        {
            // Reads the settings record from SetBasicManager rather than the user record; false
            // when none exists.
            SetBasicBean? setBasicBean = null;
            Boolean isMic = false;
            await Task.Run(() => { setBasicBean = SetBasicManager.Instance.GetData(); });
            if (setBasicBean != null)
            {
                // Only the value 1 counts as enabled; any other number gives false.
                isMic = setBasicBean.IsMic == 1;
            }
            return isMic;
        }

        /// <summary>
        /// 充值
        /// </summary>
        public static void GoRechare()
        {
            // Opens a modal window telling the user the balance is too low, with a button to
            // recharge now; ShowDialog blocks until the window closes.
            TipsCommonWindow tipsPay = new TipsCommonWindow(2, "提示", "余额不足，请充值", "立即充值", "", false);
            tipsPay.ShowDialog();
        }
    }
}
