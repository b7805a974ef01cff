// Stand-in del Servidor de Aplicaciones Kactus, no el servidor real.
// Uso: mono KNmRangoWCF.exe PUERTO PROVEEDOR...
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Threading;
using System.Xml;
using KNmRangoBD.ServiceReference;

namespace KNmRangoWCF
{
    class Program
    {
        static void Main(string[] args)
        {
            ServicioKNmRango.Proveedores = args.Skip(1).ToArray();
            string direccion = "net.tcp://localhost:" + args[0] + "/KNmRangoWCF";

            ServiceHost host = new ServiceHost(typeof(ServicioKNmRango));
            ServiceEndpoint endpoint = host.AddServiceEndpoint(typeof(IKNmRangoWCF), new NetTcpBinding(SecurityMode.None), direccion);
            foreach (OperationDescription operacion in endpoint.Contract.Operations)
                operacion.Behaviors.Add(new Formateador(typeof(IKNmRangoWCF).GetMethod(operacion.Name)));
            host.Description.Behaviors.Add(new ManejoErrores());
            host.Open();

            Console.WriteLine("Escuchando en " + direccion);
            Thread.Sleep(Timeout.Infinite);
        }
    }

    /// <summary>
    /// Lee y escribe las partes con DataContractSerializer y object[] como tipo conocido (Mono ignora ServiceKnownType)
    /// </summary>
    class Formateador : IOperationBehavior, IDispatchMessageFormatter
    {
        private const string Ns = "http://kactus";
        private readonly MethodInfo metodo;
        private string accionRespuesta;

        public Formateador(MethodInfo metodo)
        {
            this.metodo = metodo;
        }

        private static DataContractSerializer Serializador(Type tipo, string nombre)
        {
            return new DataContractSerializer(tipo.IsByRef ? tipo.GetElementType() : tipo, nombre, Ns, new[] { typeof(object[]) });
        }

        public void DeserializeRequest(Message message, object[] parameters)
        {
            XmlDictionaryReader reader = message.GetReaderAtBodyContents();
            reader.ReadStartElement(metodo.Name, Ns);
            ParameterInfo[] entradas = metodo.GetParameters().Where(p => !p.IsOut).ToArray();
            for (int i = 0; i < entradas.Length; i++)
                parameters[i] = Serializador(entradas[i].ParameterType, entradas[i].Name).ReadObject(reader);
        }

        public Message SerializeReply(MessageVersion messageVersion, object[] parameters, object result)
        {
            return Message.CreateMessage(messageVersion, accionRespuesta, new Cuerpo(metodo, parameters, result));
        }

        class Cuerpo : BodyWriter
        {
            private readonly MethodInfo metodo;
            private readonly object[] salidas;
            private readonly object resultado;

            public Cuerpo(MethodInfo metodo, object[] salidas, object resultado) : base(true)
            {
                this.metodo = metodo;
                this.salidas = salidas;
                this.resultado = resultado;
            }

            protected override void OnWriteBodyContents(XmlDictionaryWriter writer)
            {
                writer.WriteStartElement(metodo.Name + "Response", Ns);
                if (metodo.ReturnType != typeof(void))
                    Serializador(metodo.ReturnType, metodo.Name + "Result").WriteObject(writer, resultado);
                ParameterInfo[] partes = metodo.GetParameters().Where(p => p.ParameterType.IsByRef).ToArray();
                for (int i = 0; i < partes.Length; i++)
                    Serializador(partes[i].ParameterType, partes[i].Name).WriteObject(writer, salidas[i]);
                writer.WriteEndElement();
            }
        }

        public void ApplyDispatchBehavior(OperationDescription operationDescription, DispatchOperation dispatchOperation)
        {
            accionRespuesta = dispatchOperation.ReplyAction;
            dispatchOperation.Formatter = this;
        }

        public void AddBindingParameters(OperationDescription operationDescription, BindingParameterCollection bindingParameters) { }
        public void ApplyClientBehavior(OperationDescription operationDescription, ClientOperation clientOperation) { }
        public void Validate(OperationDescription operationDescription) { }
    }

    /// <summary>
    /// Envía cada error como falla con código y RelatesTo (Mono no los pone), para que el cliente reciba FaultException con el mensaje
    /// </summary>
    class ManejoErrores : IServiceBehavior, IErrorHandler
    {
        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            foreach (ChannelDispatcher dispatcher in serviceHostBase.ChannelDispatchers)
                dispatcher.ErrorHandlers.Add(this);
        }

        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
            fault = Message.CreateMessage(version, MessageFault.CreateFault(new FaultCode("Sender"), error.Message), null);
            fault.Headers.RelatesTo = OperationContext.Current.IncomingMessageHeaders.MessageId;
        }

        public bool HandleError(Exception error)
        {
            return true;
        }

        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, System.Collections.ObjectModel.Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters) { }
        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase) { }
    }
}
