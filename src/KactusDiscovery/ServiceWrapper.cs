using System.ServiceModel;
using System.ServiceModel.Description;

namespace KactusDiscovery
{
    /// <summary>
    /// Creación del Channel WCF hacia el Servidor de Aplicaciones
    /// </summary>
    /// <typeparam name="T">Contrato del servicio</typeparam>
    public class ServiceWrapper<T>
    {
        /// <summary>
        /// Channel creado para el contrato
        /// </summary>
        public T Channel { get; private set; }

        /// <summary>
        /// Crea el Channel net.tcp hacia el servicio del contrato
        /// </summary>
        /// <param name="pStServidor">Nombre del Servidor de Aplicaciones</param>
        /// <param name="pStPuerto">Puerto del Servidor de Aplicaciones</param>
        public ServiceWrapper(string pStServidor, string pStPuerto)
        {
            // There is no transport security, so the service endpoint must also use
            // SecurityMode.None or the channel cannot talk to it.
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
            EndpointAddress address = new EndpointAddress("net.tcp://" + pStServidor + ":" + pStPuerto + "/" + typeof(T).Name.Substring(1));

            ChannelFactory<T> factory = new ChannelFactory<T>(binding, address);

            // Los arreglos de objetos viajan en partes declaradas object, también donde el contrato no declara ServiceKnownType
            foreach (OperationDescription operacion in factory.Endpoint.Contract.Operations)
                if (!operacion.KnownTypes.Contains(typeof(object[])))
                    operacion.KnownTypes.Add(typeof(object[]));

            // Known types are added before this call, since creating the channel opens the factory
            // and fixes its description.
            Channel = factory.CreateChannel();
        }
    }
}
