using FentaLia.Sqlite;

namespace FentaLia.Tests
{
    /// <summary>
    /// 本地数据库: 各功能窗口保存并读回的数据
    /// </summary>
    public class DataTests
    {
        private static string NewKey() => Guid.NewGuid().ToString("N");

        // 同传/面试等会话: 每句写入 HistoryList, 结束写入 History; 记录页按 KeyId 读回
        [Fact]
        public async Task SessionLinesReadBackInOrderForTheirRecordOnly()
        {
            string createTime = NewKey(), other = NewKey();
            await HistoryListManager.Instance.InsertData("20260101100001", createTime, "hello", "你好");
            await HistoryListManager.Instance.InsertData("20260101100002", other, "other", "其他");
            await HistoryListManager.Instance.InsertData("20260101100003", createTime, "bye", "");

            var list = HistoryListManager.Instance.GetData(createTime);

            Assert.Equal(new[] { "hello", "bye" }, list.Select(x => x.OriginalText));
            Assert.Equal("你好", list[0].TranslateText);
        }

        [Fact]
        public async Task FinishedSessionsListNewestFirst()
        {
            string older = NewKey(), newer = NewKey();
            await HistoryManager.Instance.UpdateData(older, "10s", "29990101000000", "a.wav", "超精识别older", 1);
            await HistoryManager.Instance.UpdateData(newer, "20s", "29990101000001", "b.wav", "超精识别newer", 2);

            var list = HistoryManager.Instance.GetData();
            int iNew = list.FindIndex(x => x.KeyId == newer), iOld = list.FindIndex(x => x.KeyId == older);

            Assert.True(iNew >= 0 && iNew < iOld);
            Assert.Equal(("20s", "b.wav", 2), (list[iNew].TotalTime, list[iNew].AudioFilePath, list[iNew].Type));
        }

        [Fact]
        public async Task RenameChangesOnlyTheNameAndSearchFindsIt()
        {
            string keyId = NewKey();
            await HistoryManager.Instance.UpdateData(keyId, "30s", "20260102000000", "c.wav", "耳机翻译", 4);

            await HistoryManager.Instance.ModifyName(keyId, "会议" + keyId);

            var found = Assert.Single(HistoryManager.Instance.GetDataByKey(keyId.Substring(4, 20)));
            Assert.Equal(("会议" + keyId, "30s", "c.wav", 4), (found.Name, found.TotalTime, found.AudioFilePath, found.Type));
        }

        [Fact]
        public async Task DeletingARecordRemovesItAndItsLines()
        {
            string keyId = NewKey();
            await HistoryManager.Instance.UpdateData(keyId, "5s", "20260103000000", "d.wav", "直播翻译", 5);
            await HistoryListManager.Instance.InsertData("20260103000001", keyId, "x", "y");

            await HistoryManager.Instance.DeleteData(keyId);
            await HistoryListManager.Instance.DeleteData(keyId);

            Assert.DoesNotContain(HistoryManager.Instance.GetData(), x => x.KeyId == keyId);
            Assert.Empty(HistoryListManager.Instance.GetData(keyId));
        }

        // 各功能开始时保存所选语言, 下次打开按功能类型读回
        [Fact]
        public async Task LanguageChoiceIsKeptPerFunctionType()
        {
            await LanRecordsManager.Instance.UpdateData("英语", "en-US", "中文", "zh-Hans", "18", "耳机翻译", 9101);
            await LanRecordsManager.Instance.UpdateData("日语", "ja-JP", "中文", "zh-Hans", "", "超精识别", 9102);
            await LanRecordsManager.Instance.UpdateData("法语", "fr-FR", "英语", "en", "20", "耳机翻译", 9101);

            var headset = LanRecordsManager.Instance.GetDataById(9101);
            Assert.Equal(("fr-FR", "en", "20"), (headset.FromKey, headset.ToKey, headset.FontSize));
            Assert.Equal("ja-JP", LanRecordsManager.Instance.GetDataById(9102).FromKey);
            Assert.Null(LanRecordsManager.Instance.GetDataById(9199));
        }

        // 直播会议: 每侧设置单独保存, 改一项不动其余
        [Fact]
        public async Task LiveSettingChangesOneFieldOfOneSide()
        {
            await LiveSetManager.Instance.SetFontSize(9201, 18);
            await LiveSetManager.Instance.SetSpokesman(9201, "主持人");
            await LiveSetManager.Instance.SetArrange(9202, 0);

            var left = LiveSetManager.Instance.GetData(9201);
            Assert.Equal((18, "主持人", 1, 1, 2), (left.FontSize, left.Spokesman, left.Arrange, left.OriginalColor, left.TranslationColor));
            Assert.Equal((0, 14), (LiveSetManager.Instance.GetData(9202).Arrange, LiveSetManager.Instance.GetData(9202).FontSize));
        }

        // 屏幕翻译: 选区保存后, 截图与显示结果读回同一选区
        [Fact]
        public async Task ScreenAreaIsReplacedByTheLastSelection()
        {
            await ScreenAreaManager.Instance.UpdateData(100, 50, 10, 20);
            await ScreenAreaManager.Instance.UpdateData(640.5, 360, 30, 40);

            var area = ScreenAreaManager.Instance.GetData();
            Assert.Equal((640.5, 360d, 30d, 40d), (area.Width, area.Height, area.Left, area.Top));
        }

        // 图片翻译: 结果写入历史, 历史页最新在前, 可查看与删除
        [Fact]
        public async Task ImageHistoryShowsNewestFirstAndDeletes()
        {
            string text = NewKey();
            await HistoryImageManager.Instance.InsertData("图片翻译", "20260104000000", "英语->中文", "/tmp/a.png", "aGVsbG8=", text, "译文");

            var newest = HistoryImageManager.Instance.GetData()[0];
            Assert.Equal(text, newest.OriginalText);
            Assert.Equal("aGVsbG8=", HistoryImageManager.Instance.GetDataById(newest.Id).TranslateImgBase);

            await HistoryImageManager.Instance.DeleteData(newest.Id);
            Assert.Null(HistoryImageManager.Instance.GetDataById(newest.Id));
        }

    }
}
