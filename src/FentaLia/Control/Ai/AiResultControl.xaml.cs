/*
 * Loads the summary JSON saved under keyId, deserializes it to AiAnswer and shows its Content. A
 * null result or null Content shows empty text.
 */
using FentaLia.Model;
using Newtonsoft.Json;
using System.Windows.Controls;

namespace FentaLia.Control.Ai
{
    /// <summary>
    /// 显示已生成的AI摘要
    /// </summary>
    public partial class AiResultControl : UserControl
    {
        public AiResultControl(string keyId)
        {
            InitializeComponent();
            string json = Sqlite.AiSummaryManager.Instance.GetRecordById(keyId);
            AiAnswer? aiAnswer = JsonConvert.DeserializeObject<AiAnswer>(json);
            TbResult.Text = aiAnswer?.Content ?? "";
        }
    }
}
