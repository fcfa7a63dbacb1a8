/*
 * A bindable upload entry. IdTime, ImagePath and Bitmap are plain properties that never notify.
 * FileId and the load, close and error flags raise PropertyChanged when set, so the list item can
 * redraw its state.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Media.Imaging;

namespace FentaLia.Model
{
    /// <summary>
    /// AI对话上传的图片（状态变化刷新列表）
    /// </summary>
    public class UploadImageBean : INotifyPropertyChanged
    {
        private string fileId;
        private bool isLoad;
        private bool isClose;
        private bool isError;

        public string IdTime { get; set; }
        public string ImagePath { get; set; }
        public BitmapImage Bitmap { get; set; }

        /// <summary>
        /// CallerMemberName fills in the property name, so each setter reports itself. For example,
        /// setting IsError raises "IsError".
        /// </summary>
        public string FileId { get => fileId; set { fileId = value; OnPropertyChanged(); } }
        public bool IsLoad { get => isLoad; set { isLoad = value; OnPropertyChanged(); } }
        public bool IsClose { get => isClose; set { isClose = value; OnPropertyChanged(); } }
        public bool IsError { get => isError; set { isError = value; OnPropertyChanged(); } }

        /// <summary>
        /// Writes the backing fields directly, so no events fire before anyone has subscribed.
        /// </summary>
        public UploadImageBean(string idTime, string fileId, string imagePath, BitmapImage bitmap, bool isLoad, bool isClose, bool isError)
        {
            IdTime = idTime;
            this.fileId = fileId;
            ImagePath = imagePath;
            Bitmap = bitmap;
            this.isLoad = isLoad;
            this.isClose = isClose;
            this.isError = isError;
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        private void OnPropertyChanged([CallerMemberName] string? name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
