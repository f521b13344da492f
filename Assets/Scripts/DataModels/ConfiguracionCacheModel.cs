/*
 * Stores a maximum cache time per operation in the iBoxDB table "configuracion_operaciones". The
 * key is the hash code of the operation type's string name. getMaxTime returns 0 when no row
 * exists or the read fails, and errors in either method are swallowed.
 */
using System;
using Scripts.Data;

namespace Scripts.DataModels
{
    public class ConfiguracionCacheModel
    {
        public int operationHash { set; get; }
        public int maxTime { set; get; }

        public static int getMaxTime(Type operacion)
        {
            try
            {
                iBoxDB.LocalServer.DB.AutoBox ibox = iBoxConnector.getConnection();
                ConfiguracionCacheModel cacheOperation = ibox.SelectKey<ConfiguracionCacheModel>("configuracion_operaciones", operacion.ToString().GetHashCode());
                if (cacheOperation != null)
                    return cacheOperation.maxTime;
            }
            catch (Exception) { }
            return 0;
        }

        public void insertOrUpdate(Type operacion)
        {
            try
            {
                // The key is recomputed from the type here, so any value already in operationHash
                // is overwritten.
                this.operationHash = operacion.ToString().GetHashCode();
                iBoxDB.LocalServer.DB.AutoBox ibox = iBoxConnector.getConnection();

                ConfiguracionCacheModel cacheOperation = ibox.SelectKey<ConfiguracionCacheModel>("configuracion_operaciones", this.operationHash);
                if (cacheOperation == null)
                {
                    ibox.Insert<ConfiguracionCacheModel>("configuracion_operaciones", this);
                }
                else
                {
                    // An existing row keeps its key, and only its maxTime is replaced.
                    cacheOperation.maxTime = this.maxTime;
                    ibox.Update<ConfiguracionCacheModel>("configuracion_operaciones", cacheOperation);
                }
            }
            catch (Exception) { }
        }
    }
}
