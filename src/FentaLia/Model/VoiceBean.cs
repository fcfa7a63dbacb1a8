/*
 * Pairs a language Value with its list of voices, each a Name and Value pair. All are plain
 * settable properties with no logic.
 */
using System.Collections.Generic;

namespace FentaLia.Model
{
    /// <summary>
    /// 语言及其发音人（Json/Voice.json）
    /// </summary>
    public class VoiceBean
    {
        public string Value { get; set; }
        public List<DataBean> DataBeans { get; set; }

        public class DataBean
        {
            public string Name { get; set; }
            public string Value { get; set; }
        }
    }
}
