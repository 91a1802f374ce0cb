/*
 * Reads the known-issues text file from AddInConfig's static install path, one list entry per
 * line, into a data set that Media Center markup binds to through Issues.
 */
namespace SoldeRa.Config
{
    using System;
    using System.IO;
    using Microsoft.MediaCenter;
    using Microsoft.MediaCenter.Hosting;
    using Microsoft.MediaCenter.UI;

    public class KnownIssueReader : ModelItem
    {
        private ArrayListDataSet arr_content = new ArrayListDataSet();

        public ArrayListDataSet Issues
        {
            get
            {
                return this.arr_content;
            }
        }

        /// <summary>
        /// Each call appends to the same list, so reading twice repeats every line, and blank lines
        /// become empty entries. On any exception, a missing file included, a dialog shows the
        /// message and the lines read before the failure stay in the list.
        /// </summary>
        public void readFile()
        {
            try
            {
                TextReader reader = new StreamReader(AddInConfig.install_path + AddInConfig.file_knownissues);
                string text = "";
                while ((text = reader.ReadLine()) != null)
                {
                    this.arr_content.Add(text);
                }
                reader.Close();
            }
            catch (Exception exception)
            {
                AddInHost.Current.MediaCenterEnvironment.Dialog("exception: " + exception.Message, "error while reading Known Issue file", DialogButtons.Ok, 0, true);
            }
        }
    }
}
