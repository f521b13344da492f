/*
 * Calls SQLiteConnector.deleteDB and logs any exception instead of passing it to the caller.
 */
using System;
using Scripts.Data;

namespace Scripts.DataModels
{
    public class DeleteDataBase
	{
		
        public void deleteDB(){
            try
            {
                SQLiteConnector.deleteDB();
            } catch(Exception ex){ Scripts.MyLibs.MyHelpers.WriteLog(ex); }
        }
	}
}
