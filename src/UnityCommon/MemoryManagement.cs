namespace UnityCommon
{
    public class MemoryManagement
    {
        static MemoryManagement s_Instance;

        public static MemoryManagement Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    s_Instance = new MemoryManagement();
                }
                return s_Instance;
            }
        }
    }
}
