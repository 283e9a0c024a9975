// Stand-in for the application server, not the server: a WCF host (run by Mono) of the contract
// IKAcRcusaWCF whose answers are computed from each call's inputs, with no database or providers
// behind them. It throws nothing, since Mono's host never answers a call that throws; it refuses
// through the contract's own outputs.
//   mono AppServer.exe PORT [PROVIDER ...]
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;
using KAcRcusaBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class AppServer : IKAcRcusaWCF
    {
        static string[] providers;
        string user;
        string company;

        static void Log(string operation, object input)
        {
            Console.WriteLine(operation + " " + input);
        }

        static object First(object[] data)
        {
            return data == null || data.Length == 0 ? null : data[0];
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string name = Convert.ToString(First(pDataIN));
            Log("ProgramLogin", name);
            if (string.IsNullOrEmpty(name))
            {
                pDataOUT = new object[0];
                pStError = "Usuario no valido";
                return 1;
            }
            user = name;
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Log("Generic", First(pDataIN));
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Log("BuscarFechaServidor", "");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Log("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Log("BuscarPathProgramaArreglo", First(pArrPrograma));
            pDataOUT = pArrPrograma.Concat(new object[] { pStParams, pStTipUsua, pStCodUsua }).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Log("GenerarRMT", First(pDataIN));
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            company = Convert.ToString(First(pDataIN));
            Log("AsignaEmpresa", company);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Log("EjecutarSQL", First(pDataIN));
            if (user == null)
            {
                pDataOUT = new object[0];
                pStError = "No hay usuario en la sesion";
                return 1;
            }
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }

        public object AS_GetProviderNames()
        {
            Log("AS_GetProviderNames", "");
            return string.Join(",", providers);
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Log("AS_GetRecords", ProviderName + " " + CommandText);
            RecsOut = Params.Length;
            Params = new object[0];
            OwnerData = ProviderName;
            return new object[] { ProviderName, CommandText, Count };
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Log("AS_ApplyUpdates", ProviderName);
            ErrorCount = 0;
            OwnerData = ProviderName;
            return null;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Log("AS_DataRequest", ProviderName);
            return Data;
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Log("AS_GetParams", ProviderName);
            OwnerData = ProviderName;
            return new object[] { ProviderName };
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Log("AS_RowRequest", ProviderName);
            OwnerData = ProviderName;
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Log("AS_Execute", ProviderName + " " + CommandText);
            Params = new object[] { CommandText };
            OwnerData = ProviderName;
        }

        // Mono's host ignores the contract's ServiceKnownType(typeof(object[])); this serializer
        // behaviour passes it as a known type.
        class KnownArrays : DataContractSerializerOperationBehavior
        {
            public KnownArrays(OperationDescription operation) : base(operation) { }

            public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
            {
                return new DataContractSerializer(type, name, ns, knownTypes.Concat(new[] { typeof(object[]) }));
            }
        }

        static void Main(string[] args)
        {
            providers = args.Skip(1).ToArray();
            var host = new ServiceHost(typeof(AppServer));
            var endpoint = host.AddServiceEndpoint(typeof(IKAcRcusaWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://127.0.0.1:" + args[0] + "/IKAcRcusaWCF");
            foreach (var operation in endpoint.Contract.Operations)
            {
                operation.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operation.Behaviors.Add(new KnownArrays(operation));
            }
            host.Open();
            Console.WriteLine("AppServer listening on " + endpoint.Address);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
