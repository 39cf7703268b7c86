using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace Views
{
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [DebuggerNonUserCode]
    public sealed class StringResources
    {
        private static ResourceManager resourceManager;
        private static CultureInfo resourceCulture;
        internal StringResources()
        {
        }
        public static ResourceManager GetResourceManager()
        {
            if (resourceManager == null)
                resourceManager = new ResourceManager(ResourceStringLoader.GetString(535848052), typeof(StringResources).Assembly);
            return resourceManager;
        }
        public static CultureInfo GetCulture()
        {
            return resourceCulture;
        }
        public static void SetCulture(CultureInfo culture)
        {
            resourceCulture = culture;
        }
        private static string Lookup(int key)
        {
            return GetResourceManager().GetString(ResourceStringLoader.GetString(key), resourceCulture);
        }
        public static string LocalizedText01 { get { return Lookup(535848059); } }
        public static string LocalizedText02 { get { return Lookup(535847955); } }
        public static string LocalizedText03 { get { return Lookup(535847990); } }
        public static string LocalizedText04 { get { return Lookup(535847979); } }
        public static string LocalizedText05 { get { return Lookup(535848398); } }
        public static string LocalizedText06 { get { return Lookup(535848422); } }
        public static string LocalizedText07 { get { return Lookup(535848337); } }
        public static string LocalizedText08 { get { return Lookup(535848322); } }
        public static string LocalizedText09 { get { return Lookup(535848359); } }
        public static string LocalizedText10 { get { return Lookup(535848281); } }
        public static string AddWaypointHeader() { return Lookup(535848313); }
        public static string LocalizedText12() { return Lookup(535848199); }
        public static string LocalizedText13() { return Lookup(535848229); }
        public static string LocalizedText14 { get { return Lookup(535845573); } }
        public static string LocalizedText15 { get { return Lookup(535845631); } }
        public static string LocalizedText16 { get { return Lookup(535845523); } }
        public static string LocalizedText17 { get { return Lookup(535845555); } }
        public static string LocalizedText18 { get { return Lookup(535845470); } }
        public static string LocalizedText19 { get { return Lookup(535845448); } }
        public static string LocalizedText20 { get { return Lookup(535845480); } }
        public static string LocalizedText21 { get { return Lookup(535845378); } }
        public static string LocalizedText22 { get { return Lookup(535845414); } }
        public static string LocalizedText23 { get { return Lookup(535845852); } }
        public static string LocalizedText24 { get { return Lookup(535845872); } }
        public static string LocalizedText25 { get { return Lookup(535845866); } }
        public static string LocalizedText26 { get { return Lookup(535845774); } }
        public static string LocalizedText27 { get { return Lookup(535845792); } }
        public static string LocalizedText28 { get { return Lookup(535845700); } }
        public static string LocalizedText29 { get { return Lookup(535845735); } }
        public static string LocalizedText30 { get { return Lookup(535845634); } }
        public static string LocalizedText31 { get { return Lookup(535845693); } }
        public static string LocalizedText32 { get { return Lookup(535845079); } }
        public static string LocalizedText33 { get { return Lookup(535845109); } }
        public static string LocalizedText34 { get { return Lookup(535845101); } }
        public static string LocalizedText35 { get { return Lookup(535844992); } }
        public static string LocalizedText36 { get { return Lookup(535844950); } }
        public static string LocalizedText37 { get { return Lookup(535844929); } }
        public static string LocalizedText38 { get { return Lookup(535844984); } }
        public static string LocalizedText39 { get { return Lookup(535844882); } }
        public static string LocalizedText40 { get { return Lookup(535844874); } }
        public static string LocalizedText41() { return Lookup(535844900); }
        public static string LocalizedText42() { return Lookup(535845343); }
        public static string LocalizedText43() { return Lookup(535845361); }
        public static string LocalizedText44 { get { return Lookup(535845344); } }
        public static string LocalizedText45 { get { return Lookup(535845273); } }
        public static string LocalizedText46 { get { return Lookup(535845297); } }
        public static string LocalizedText47 { get { return Lookup(535845201); } }
        public static string LocalizedText48 { get { return Lookup(535845247); } }
        public static string LocalizedText49 { get { return Lookup(535845136); } }
        public static string LocalizedText50() { return Lookup(535845173); }
        public static string LocalizedText51 { get { return Lookup(535845166); } }
        public static string LocalizedText52 { get { return Lookup(535846604); } }
        public static string LocalizedText53 { get { return Lookup(535846636); } }
        public static string WaypointManagerHeader() { return Lookup(535846586); }
        public static string LocalizedText55 { get { return Lookup(535846481); } }
        public static string RecentSonarLogsHeader() { return Lookup(535846513); }
        public static string RecentFoldersHeader() { return Lookup(535846419); }
        public static string LocalizedText58 { get { return Lookup(535846451); } }
        public static string LocalizedText59 { get { return Lookup(535846871); } }
        public static string LocalizedText60 { get { return Lookup(535846907); } }
        public static string LocalizedText61 { get { return Lookup(535846802); } }
        public static string LocalizedText62 { get { return Lookup(535846839); } }
        public static string LocalizedText63 { get { return Lookup(535846736); } }
        public static string LocalizedText64 { get { return Lookup(535846770); } }
        public static string NothingToRedoHeader() { return Lookup(535846678); }
        public static string NothingToUndoHeader() { return Lookup(535846669); }
        public static string RedoHeader() { return Lookup(535846688); }
        public static string UndoHeader() { return Lookup(535846096); }
        public static string LocalizedText69() { return Lookup(535846080); }
        public static string LocalizedText70 { get { return Lookup(535846113); } }
        public static string LocalizedText71 { get { return Lookup(535846022); } }
        public static string LocalizedText72 { get { return Lookup(535846078); } }
        public static string LocalizedText73 { get { return Lookup(535846059); } }
        public static string LocalizedText74 { get { return Lookup(535845954); } }
        public static string LocalizedText75 { get { return Lookup(535846015); } }
        public static string LocalizedText76 { get { return Lookup(535845914); } }
        public static string LocalizedText77 { get { return Lookup(535845946); } }
        public static string LocalizedText78 { get { return Lookup(535846363); } }
        public static string LocalizedText79 { get { return Lookup(535846398); } }
        public static string LocalizedText80() { return Lookup(535846376); }
        public static string LocalizedText81() { return Lookup(535846287); }
        public static string LocalizedText82 { get { return Lookup(535846310); } }
        public static string LocalizedText83 { get { return Lookup(535846215); } }
        public static string LocalizedText84 { get { return Lookup(535846240); } }
        public static string LocalizedText85() { return Lookup(535846168); }
        public static string LocalizedText86 { get { return Lookup(535846193); } }
        public static string LocalizedText87 { get { return Lookup(535843549); } }
        public static string LocalizedText88 { get { return Lookup(535843570); } }
        public static string LocalizedText89 { get { return Lookup(535843560); } }
        public static string LocalizedText90 { get { return Lookup(535843510); } }
        public static string LocalizedText91 { get { return Lookup(535843412); } }
        public static string LocalizedText92 { get { return Lookup(535843446); } }
        public static string AddWaypointTitle() { return Lookup(535843433); }
        public static string LocalizedText94 { get { return Lookup(535843383); } }
        public static string LocalizedText95 { get { return Lookup(535843373); } }
        public static string LocalizedText96 { get { return Lookup(535843829); } }
        public static string ShowLabelsHeader { get { return Lookup(535843742); } }
        public static string LockWaypointsHeader { get { return Lookup(535843765); } }
        public static string LocalizedText99 { get { return Lookup(535843664); } }
        public static string LocalizedText100() { return Lookup(535843711); }
        public static string LocalizedText101() { return Lookup(535843600); }
        public static string LocalizedText102 { get { return Lookup(535843639); } }
    }
}
