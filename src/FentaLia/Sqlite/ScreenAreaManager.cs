/*
 * Persists one screen rectangle as the row with Id 1 in ScreenArea. UpdateData writes it, and
 * GetData reads it back as doubles.
 */
using FentaLia.SqliteBean;

namespace FentaLia.Sqlite
{
    /// <summary>
    /// 屏幕翻译选定的区域 (只有一条)
    /// </summary>
    public class ScreenAreaManager
    {
        private static readonly Lazy<ScreenAreaManager> instance = new Lazy<ScreenAreaManager>(() => new ScreenAreaManager());
        public static ScreenAreaManager Instance => instance.Value;

        private ScreenAreaManager()
        {
            // Left and Top are bracketed because LEFT is an SQL keyword; the brackets quote them
            // as column names.
            SqliteExec.Execute("CREATE TABLE IF NOT EXISTS ScreenArea (Id INTEGER PRIMARY KEY, Width REAL, Height REAL, [Left] REAL, [Top] REAL)");
        }

        /// <summary>
        /// 选定的区域, 没有选过则为 null
        /// </summary>
        public ScreenAreaBean? GetData()
        {
            // Reads only row 1, so any other row is ignored. Returns null until UpdateData has run
            // once.
            return SqliteExec.Query("SELECT * FROM ScreenArea WHERE Id = 1", r => new ScreenAreaBean
            {
                Width = Convert.ToDouble(r["Width"]),
                Height = Convert.ToDouble(r["Height"]),
                Left = Convert.ToDouble(r["Left"]),
                Top = Convert.ToDouble(r["Top"])
            }).FirstOrDefault();
        }

        public async Task UpdateData(double width, double height, double left, double top)
        {
            // The Id is always 1, so INSERT OR REPLACE overwrites the previous area instead of
            // adding rows.
            await SqliteExec.ExecuteAsync("INSERT OR REPLACE INTO ScreenArea (Id, Width, Height, [Left], [Top]) VALUES (1, $width, $height, $left, $top)",
                ("$width", width), ("$height", height), ("$left", left), ("$top", top));
        }
    }
}
