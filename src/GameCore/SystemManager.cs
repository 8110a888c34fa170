namespace GameCore
{
    public class SystemManager
    {
        static SystemManager s_Instance;

        public static SystemManager Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    s_Instance = new SystemManager();
                }
                return s_Instance;
            }
        }

        public void Init()
        {
        }
    }
}
