/*
 * Static helpers for file-system chores: creating folders, seeding assets and a database from a
 * fixed install folder into the program directory, saving content through save dialogs, emptying
 * folders and converting files to and from Base64. The Base64 savers decode first, then get a path
 * from a dialog run on the WPF dispatcher, then write the bytes and report through
 * OftenUtlis.ShowTips. A cancelled dialog yields null and ends the save without a message. The
 * copy methods return early when their target already exists, so they act as one-time seeding. No
 * state is shared between the methods.
 */
using Microsoft.Win32;
using System;
using System.Threading.Tasks;
using System.IO;
using System.Windows;
using QualaRio.Utils;

namespace FentaLia.Utils
{
    internal class FileUtils
    {
        /// <summary>
        /// Despite its name it creates a directory, not a file; CreateDirectory also creates any
        /// missing parent folders.
        /// </summary>
        public static void CreatFile(string fileName)
        {
            //创建文件夹
            if (!Directory.Exists(fileName))
            {
                Directory.CreateDirectory(fileName); // 文件夹不存在则创建
            }
        }

        /// <summary>
        /// 保存wav音频文件
        /// </summary>
        /// <param name="path">当前文件地址</param>
        public static void SaveWavHistorty(string path)
        {
            // 打开保存对话框
            SaveFileDialog saveFileDialog = new SaveFileDialog
            {
                Filter = "WAV files (*.wav)|*.wav"
            };
            // ShowDialog returns a nullable bool, so comparing with true treats both cancel
            // (false) and null as not saving.
            if (saveFileDialog.ShowDialog() == true)
            {
                string savePath = saveFileDialog.FileName;

                // Copy failures such as a missing source or a locked target are caught and shown
                // as a tip with the exception message instead of propagating; an existing target
                // is overwritten.
                try
                {
                    // 覆盖保存文件
                    File.Copy(path, savePath, true);
                    OftenUtlis.ShowTips("文件保存成功", 0,"");
                }
                catch (Exception ex)
                {
                    OftenUtlis.ShowTips("保存文件时出现错误：" + ex.Message,0,"");
                }
            }
        }

        /// <summary>
        /// Copies a named subfolder from the fixed install folder into the program's base directory
        /// once; an existing target stops it before the source is even checked.
        /// </summary>
        public static void CopyYmwAssets(string folderName) {

            // 原文件夹路径
            string sourceDir = Path.Combine(@"C:\Program Files (x86)\译妙蛙翻译官", folderName);

            // 目标文件夹（程序目录下）
            string targetDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, folderName);

            //目标文件夹已经存在时, 直接返回
            if (Directory.Exists(targetDir)) {
                return;
            }
            
            // 判断源文件夹是否存在
            if (Directory.Exists(sourceDir))
            {
                // Exceptions from the recursive copy are caught and ignored, so the caller gets no
                // signal of failure.
                try
                {
                    CopyDirectory(sourceDir, targetDir);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Seeds the database file into the base directory once; unlike CopyYmwAssets it neither
        /// checks the source nor catches, so File.Copy's exceptions reach the caller.
        /// </summary>
        public static void CopyData() {
            // 源文件路径
            string sourceFile = @"FentaLia.db"; // 要复制的文件
            string sourcePath = Path.Combine(@"C:\Program Files (x86)\译妙蛙翻译官", sourceFile);

            // 目标路径（程序运行目录下同名文件）
            string targetFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, sourceFile);

            // 如果文件存在，已存在则无需拷贝
            if (File.Exists(targetFile)) {
                return;
            }

            // 如果目标目录不存在，创建
            Directory.CreateDirectory(Path.GetDirectoryName(targetFile));

            // 覆盖式复制文件
            File.Copy(sourcePath, targetFile, overwrite: true);

        }

        //递归方式复制文件夹
        public static void CopyDirectory(string sourceDir, string targetDir)
        {
            // Runs first so the files below have a destination; CreateDirectory does nothing when
            // the folder exists, so the copy merges into an existing tree.
            Directory.CreateDirectory(targetDir); // 创建目标文件夹

            // 复制当前目录下的所有文件
            foreach (string file in Directory.GetFiles(sourceDir))
            {
                string destFile = Path.Combine(targetDir, Path.GetFileName(file));
                File.Copy(file, destFile, true); // true 表示覆盖同名文件
            }

            // 递归复制子目录
            foreach (string subDir in Directory.GetDirectories(sourceDir))
            {
                // GetFileName on a directory path returns its last segment, so source\a\b maps to
                // target\a\b one level per recursive call.
                string destSubDir = Path.Combine(targetDir, Path.GetFileName(subDir));
                CopyDirectory(subDir, destSubDir);
            }
        }
        /// <summary>
        /// Decodes before showing any dialog, so malformed Base64 throws FormatException without
        /// prompting. SaveBase64ToPngFile discards this task, so its exceptions are not observed by
        /// that caller.
        /// </summary>
        public static async Task Base64ToFile(string base64)
        {
            // 处理Data URL格式（如果前端传入了"data:image/png;base64,"前缀）
            base64 = base64.Trim();
            if (base64.StartsWith("data:", StringComparison.OrdinalIgnoreCase))
            {
                // Keeps everything after the first comma: "data:image/png;base64,iVBO" becomes
                // "iVBO". Without a comma IndexOf gives -1, the +1 makes it 0 and the whole string
                // is kept.
                base64 = base64.Substring(base64.IndexOf(",") + 1);
            }

            byte[] bytes = Convert.FromBase64String(base64);

            // 弹出保存文件对话框
            string savePath = await PickSavePathAsync();

            if (string.IsNullOrEmpty(savePath))
            {
                return;
            }

            // The bytes are written as decoded whatever extension the user picks; the dialog only
            // suggests .png.
            await File.WriteAllBytesAsync(savePath, bytes);

            OftenUtlis.ShowTips("文件保存成功", 0,"");
        }
        // 保存base64图片为png文件（图片翻译）
        public static void SaveBase64ToPngFile(string base64) => _ = Base64ToFile(base64);
        // 弹出文件保存对话框
        public static Task<string> PickSavePathAsync()
        {
            // InvokeAsync runs the dialog on the UI thread, so callers on background threads can
            // await it; .Task exposes the DispatcherOperation result as a Task<string>.
            return Application.Current.Dispatcher.InvokeAsync(() =>
            {
                // 保存当前时间, 精确到100纳秒, 文件将被保存为：<ticks>.png
                string fileName = $"{DateTime.Now.Ticks}.png";

                // 弹出保存对话框
                var saveFileDialog = new SaveFileDialog
                {
                    Filter = "PNG Files (*.png)|*.png",
                    FileName = fileName
                };
                var result = saveFileDialog.ShowDialog();
                // A null return is what the Base64 savers treat as a silent abort.
                return result == true ? saveFileDialog.FileName : null;
            }).Task;
        }

        /// <summary>
        /// Unlike Base64ToFile, only the exact "data:text/html;base64," prefix is stripped,
        /// case-insensitively; any other data URL prefix stays and reaches the decoder.
        /// </summary>
        public static async Task Base64ToHtmlFile(string base64)
        {
            // 处理Data URL格式（例如 "data:text/html;base64,xxxx"）
            base64 = base64.Trim();
            if (base64.StartsWith("data:text/html;base64,", StringComparison.OrdinalIgnoreCase))
            {
                base64 = base64.Substring("data:text/html;base64,".Length);
            }

            byte[] bytes = Convert.FromBase64String(base64);

            // 弹出保存HTML文件对话框
            string savePath = await PickSavePathHtmlAsync();

            if (string.IsNullOrEmpty(savePath))
            {
                return;
            }

            // 写入 .html 文件
            await File.WriteAllBytesAsync(savePath, bytes);
            OftenUtlis.ShowTips("HTML 文件保存成功", 0,"");
        }

        // 弹出文件保存对话框（HTML）
        public static Task<string> PickSavePathHtmlAsync()
        {
            return Application.Current.Dispatcher.InvokeAsync(() =>
            {
                // With AddExtension and DefaultExt a typed name without extension gets .html
                // appended, so "report" becomes "report.html"; the default name is the current
                // tick count.
                var saveFileDialog = new SaveFileDialog
                {
                    Filter = "HTML Files (*.html)|*.html",
                    DefaultExt = ".html",
                    AddExtension = true,
                    FileName = $"{DateTime.Now.Ticks}.html"
                };
                var result = saveFileDialog.ShowDialog();
                return result == true ? saveFileDialog.FileName : null;
            }).Task;
        }

        /// <summary>
        /// 删除文件或整个文件夹
        /// </summary>
        public static void DeleteFile(string path)
        {
            // A directory is checked first and removed with all its contents; a file is deleted; a
            // path that is neither is ignored without error.
            if (Directory.Exists(path)) Directory.Delete(path, true);
            else if (File.Exists(path)) File.Delete(path);
        }

        /// <summary>
        /// Empties the folder but keeps the folder itself, running the blocking deletes on a
        /// thread-pool thread.
        /// </summary>
        public static async Task DeleteAllFilesAsync(string folderPath) {
            if (!Directory.Exists(folderPath)) {
                return; // 文件夹不存在，直接返回
            }

            await Task.Run(() =>
            {
                try
                {
                    // 获取文件夹下所有文件
                    string[] files = Directory.GetFiles(folderPath);
                    foreach (string file in files)
                    {
                        // Each file has its own try so one failure is logged and the loop
                        // continues; attributes are reset to Normal first because File.Delete
                        // refuses read-only files.
                        try
                        {
                            // 删除文件
                            File.SetAttributes(file, FileAttributes.Normal);
                            File.Delete(file);
                        }
                        catch (Exception ex)
                        {
                            OftenUtlis.InsertLog("删除文件", $"删除文件失败: {file}, {ex.Message}", 1);
                        }
                    }

                    // 获取文件夹下所有子文件夹
                    string[] directories = Directory.GetDirectories(folderPath);
                    foreach (string directory in directories)
                    {
                        // Recursive delete of each subfolder; a failure is logged and the
                        // remaining subfolders are still attempted.
                        try
                        {
                            // 删除子文件夹
                            Directory.Delete(directory, true);
                        }
                        catch (Exception ex)
                        {
                            OftenUtlis.InsertLog("删除文件", $"删除文件失败: {directory}, {ex.Message}", 1);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Catches errors from listing the folder itself, for example if it vanished
                    // after the existence check.
                    OftenUtlis.InsertLog("删除文件", $"清空文件夹失败: {ex.Message}", 1);
                }
            });
        }

        public static async Task<string> FileToBase64Async(string filePath)
        {
            // A missing file throws FileNotFoundException before any read; otherwise the whole
            // file is loaded into memory, so memory use grows with file size.
            if (!File.Exists(filePath)) {
                throw new FileNotFoundException("文件不存在", filePath);
            }
            // 读取文件字节流并转换为Base64
            byte[] fileBytes = await File.ReadAllBytesAsync(filePath);
            return Convert.ToBase64String(fileBytes);
        }

    }
}
