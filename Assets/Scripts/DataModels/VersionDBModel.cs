namespace Scripts.DataModels
{
    using iBoxDB.LocalServer;
    using System.Linq;
    using System;

    /// <summary>
    /// The version db model.
    /// </summary>
    public class VersionDBModel
    {
        #region Properties

        /// <summary>
        /// Gets or sets the version.
        /// </summary>
        public string version { get; set; }
        #endregion

        #region Functions

        /// <summary>
        /// The get version.
        /// </summary>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        public string getVersion()
        {
            // Returns an empty string when the table is empty or the query fails.
            string result = string.Empty;
            try
            {
                var db = Scripts.Data.iBoxConnector.getConnection();
                // Sorting is ordinal on strings, so "9" comes after "10"; versions only compare
                // correctly when they have the same number of digits.
                var res = db.Select<VersionDBModel>("from version")
                    .OrderByDescending(x => x.version)
                    .FirstOrDefault();
                if (res != null)
                {
                    result = res.version;
                }
            }
            catch (Exception e)
            {
                Scripts.MyLibs.MyHelpers.WriteLog(e);
            }
            return result;
        }
        #endregion
    }
}
