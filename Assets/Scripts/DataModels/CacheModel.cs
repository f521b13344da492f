/*
 * Caches API responses as JSON strings in the iBoxDB table "cache_operaciones", one row per pair
 * of operation type and phone number. insertOrUpdate serializes a response and stamps it with the
 * current time. getCache hands the response back only while it is younger than a given number of
 * seconds. getCacheModel and getCacheRootModel read a row regardless of its age. Every database or
 * JSON error is swallowed, so callers see null and never an exception.
 */
using System;
using Scripts.Data;
using LitJson;

namespace Scripts.DataModels
{
	public class CacheModel
	{
        // Tipos de operaciones cacheables
        public enum OperationType
        {
            None = 0,
            NonCyclicInvoice = 1,
            MyAccount = 2,
            Usage = 3,
            Referrals = 4,
            Notifications = 5,
            HourPackagesSubscriptions = 6
        };
        
        // Las de abajo son las verdaderas operaciones cacheadas en la base de datos
		public int operationType { set; get; }
        public int phoneNumber { set; get; }
        public string response { set; get; }
        public DateTime time { set; get; }

        public static CacheModel getCacheModel(OperationType operationType, int phoneNumber)
        {
            // Converting the enum gives its numeric value, for example Usage becomes 3; that value
            // and the phone number together form the row's key.
            int operationTypeInt = (int)Convert.ChangeType(operationType, typeof(int));
            try
            {
                iBoxDB.LocalServer.DB.AutoBox ibox = iBoxConnector.getConnection();
                CacheModel cacheOperation = ibox.SelectKey<CacheModel>("cache_operaciones", operationTypeInt, phoneNumber);
                if (cacheOperation != null)
                    return cacheOperation;
            }
            catch (Exception) { }
            return null;
        }

        public static object getCacheRootModel<T>(OperationType operationType, int phoneNumber)
        {
            CacheModel cacheOperation = CacheModel.getCacheModel(operationType, phoneNumber);
            try
            {
                // When no row exists, cacheOperation is null and reading response throws; the
                // catch below turns that into a null result.
                return JsonMapper.ToObject<T>(cacheOperation.response);
            }
            catch (Exception) { }
            return null;
		}   

		public static object getCache<T>(OperationType operationType, int phoneNumber, int maxTime)
        {
			int operationTypeInt = (int)Convert.ChangeType(operationType, typeof(int));
			try
			{
                iBoxDB.LocalServer.DB.AutoBox ibox = iBoxConnector.getConnection();
                CacheModel cacheOperation = ibox.SelectKey<CacheModel>("cache_operaciones", operationTypeInt, phoneNumber);
                if (cacheOperation != null)
                {
                    DateTime now = DateTime.Now;
                    TimeSpan timeCache = now - cacheOperation.time;
                    // Example with maxTime 300: a row written 200 s ago is deserialized and
                    // returned, while one written 400 s ago is expired. A maxTime of 0 or less
                    // never returns data.
                    if (timeCache.TotalSeconds < maxTime)
                        return JsonMapper.ToObject<T>(cacheOperation.response);
                    else if (operationType != OperationType.Usage)
                    {
                        cacheOperation.delete();
                    }
                }
            }
            catch (Exception) { }
            return null;
        }

        public void insertOrUpdate(object response)
        {
            try
            {
                iBoxDB.LocalServer.DB.AutoBox ibox = iBoxConnector.getConnection();
                // The response is serialized before the lookup so that both the insert and the
                // update branch store the same JSON.
                this.response = JsonMapper.ToJson(response);

                // The lookup uses this instance's operationType and phoneNumber, so the caller
                // must set both before calling.
                CacheModel cacheOperation = ibox.SelectKey<CacheModel>("cache_operaciones", this.operationType, this.phoneNumber);
                if (cacheOperation == null)
                {
                    this.time = DateTime.Now;
                    ibox.Insert<CacheModel>("cache_operaciones", this);
                }
                else
                {
                    // The row already stored is updated rather than this instance, which refreshes
                    // only its timestamp and response.
                    cacheOperation.time = DateTime.Now;
                    cacheOperation.response = this.response;
                    ibox.Update<CacheModel>("cache_operaciones", cacheOperation);
                }
            }
            catch (Exception) { }
        }

        public void delete()
		{
			try
			{
                iBoxDB.LocalServer.DB.AutoBox ibox = iBoxConnector.getConnection();
				// The row is removed by the same composite key that insertOrUpdate and getCache
				// use.
				ibox.Delete("cache_operaciones", operationType, phoneNumber);
			}
            catch (Exception) { }
        }
    }
}
