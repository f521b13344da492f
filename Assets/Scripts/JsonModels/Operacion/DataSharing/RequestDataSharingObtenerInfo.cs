/*
 * Loads the data-sharing state of a line, with retries on. RootObject holds an InfoDataSharing
 * with a list of BonusList bolsas, each with its active and pending Distributions, plus a
 * PostPaidInfoDataSharing block, a multiploDistribucion number and a token.
 * webRequestParsedCallback reports only the token and mensaje fields to genericHandler, tagged
 * OperationType.None, and leaves the bonus data on the parsed object. BonusList is also the bolsas
 * element in the ValidaBolsasAfectadasJsonModel bodies, so its fields shape what is posted back.
 */
using System;
using System.Collections.Generic;
using Scripts.Data;
using Scripts.DataModels;

namespace Scripts.JsonModels.Operacion.DataSharing
{
    public class RequestDataSharingObtenerInfo : RequestOperacion
    {
        public RequestDataSharingObtenerInfo(string uri,Action callback, string loadingLabel) : base(uri,callback,loadingLabel){
            conReintentos = true;
            this.init<RootObject>(null);
        }

        override 
        public void webRequestParsedCallback(){
            RootObject theRootObject = (RootObject)rootObject;
            // Without mensaje the reply counts as failed even when infoDataSharing parsed, and
            // genericHandler gets four nulls.
            if (theRootObject != null && theRootObject.mensaje != null) {
                genericHandler(new GenericRootObject(theRootObject.token, theRootObject.mensaje.codResultado, theRootObject.mensaje.mostrar, theRootObject.mensaje.descripcion, CacheModel.OperationType.None), callback);
            } else {
                genericHandler(new GenericRootObject(null, null, null, null, CacheModel.OperationType.None), callback);
            }
            callback = null;
        }

        public class Mensaje
        {
            public Mensaje()
            {
            }
            public string codResultado { get; set; }
            public string mostrar { get; set; }
            public string descripcion { get; set; }
            public string origen { get; set; }
            public string clase { get; set; }
            public string metodo { get; set; }
            public string modulo { get; set; }
            public string excepcion { get; set; }
            public string tuxedoEjecutado { get; set; }
            public string tuxedoRespuesta { get; set; }
            public string estadoRecarga { get; set; }
            public string tipoExcepcion { get; set; }
        }

        public class Distributions
        {
            public Distributions()
            {
            }

            public string bonus { get; set; }
            public string bonusId { get; set; }
            public string bonusType { get; set; }
            public string distributionId { get; set; }
            public string distributionStatus { get; set; }
            public string distributionType { get; set; }
            public string id { get; set; }
            public string phone { get; set; }
            public string quota { get; set; }
            /// <summary>
            /// Numeric companion to the string quota. The two are independent auto-properties and
            /// nothing here converts one into the other, so each must be set separately.
            /// </summary>
            public double _quota { get; set; }
            public string quotaType { get; set; }
            public string subscriberId { get; set; }
            public string subscriptionStatus { get; set; }
        
            public override string ToString ()
            {
                // Lists all thirteen fields in declaration order with their names, e.g.
                // "[Distributions: bonus=..., ..., subscriptionStatus=...]". Null strings print as
                // empty.
                return string.Format ("[Distributions: bonus={0}, bonusId={1}, bonusType={2}, distributionId={3}, distributionStatus={4}, distributionType={5}, id={6}, phone={7}, quota={8}, _quota={9}, quotaType={10}, subscriberId={11}, subscriptionStatus={12}]", bonus, bonusId, bonusType, distributionId, distributionStatus, distributionType, id, phone, quota, _quota, quotaType, subscriberId, subscriptionStatus);
            }
        }

        public class BonusList
        {
            public BonusList()
            {
            }

            /// <summary>
            /// active and pending both use Distributions, so one entry type serves both lists.
            /// </summary>
            public System.Collections.Generic.List<Distributions> active { get; set; }
            public string amount { get; set; }
            /// <summary>
            /// Numeric companion to amount, set separately from it.
            /// </summary>
            public double _amount { get; set; }
            public string amountType { get; set; }
            public string bonus { get; set; }
            public string component { get; set; }
            public string id { get; set; }
            public bool isFirstTime { get; set; }
            public string name { get; set; }
            public System.Collections.Generic.List<Distributions> pending { get; set; }
            public string status { get; set; }
        }

        public class InfoDataSharing
        {
            public InfoDataSharing()
            {
            }
            public System.Collections.Generic.List<BonusList> bonusList { get; set; }
            public string code { get; set; }
            public string component { get; set; }
            public string componentId { get; set; }
            public string customerId { get; set; }
            public string distributionId { get; set; }
            public string modality { get; set; }
            public string modalityId { get; set; }
            public string userAmount { get; set; }
            /// <summary>
            /// Numeric companion to userAmount, set separately from it.
            /// </summary>
            public double _userAmount { get; set; }
        }

        public class PostPaidInfoDataSharing
        {
            public PostPaidInfoDataSharing()
            {
            }
            /// <summary>
            /// This code is an int, while the mensaje result code is a string.
            /// </summary>
            public int code { get; set; }
            public bool everythingMigrated { get; set; }
            public string message { get; set; }
            public bool postPaid { get; set; }
            public int step { get; set; }
        }

        public class RootObject
        {
            public RootObject()
            {
            }
            public Mensaje mensaje { get; set; }
            public PostPaidInfoDataSharing postPaidInfoDataSharing { get; set; }
            public InfoDataSharing infoDataSharing { get; set; }
            /// <summary>
            /// An integer passed through from the reply; nothing in this file reads it.
            /// </summary>
            public int multiploDistribucion { get; set; }
            public string token { get; set; }
        }
    }
}
