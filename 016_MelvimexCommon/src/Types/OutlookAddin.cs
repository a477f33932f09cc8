namespace Melvimex.Common.Types
{
    /// <summary>
    /// One COM add-in loaded in Outlook, with whether it is connected.
    /// </summary>
    public class OutlookAddin
    {
        public OutlookAddin(string addInName, bool isConnected)
        {
            AddInName = addInName;
            IsConnected = isConnected;
        }

        public string AddInName { get; }

        public bool IsConnected { get; }
    }
}
