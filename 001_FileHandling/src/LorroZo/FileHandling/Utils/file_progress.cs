namespace LorroZo.FileHandling.Utils
{
    /// <summary>
    /// Reports a long task's name and how far it has come.
    /// </summary>
    public delegate void file_progress_callback(file_progress progress);

    public class file_progress
    {
        public string task_name { get; set; }

        /// <summary>
        /// 0 to 100
        /// </summary>
        public double task_percent { get; set; }
    }
}
