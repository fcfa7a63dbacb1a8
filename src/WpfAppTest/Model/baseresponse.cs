/*
 * Generic result envelope for HTTP calls: a success flag, a message, a typed result and an integer
 * Local. The study windows check IsSucceed before reading Result, and show Message as a toast on
 * failure.
 */
namespace WpfAppTest.Model
{
    public class BaseResponse<T>
    {
        private bool isSucceed;
        private string message;
        private T result;
        private int local;

        public bool IsSucceed
        {
            get { return isSucceed; }
            set { isSucceed = value; }
        }

        public string Message
        {
            get { return message; }
            set { message = value; }
        }

        public T Result
        {
            get { return result; }
            set { result = value; }
        }

        public int Local
        {
            get { return local; }
            set { local = value; }
        }
    }
}
