using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Description;
namespace KactusDiscovery
{
    /// <summary>
    /// Opens the net.tcp channel to the application server: pServidor is its host name, pPuerto
    /// its TCP port.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string pServidor, string pPuerto)
        {
            ChannelFactory<T> lFabrica = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + pServidor + ":" + pPuerto + "/KNmDcadoWCF"));
            SerializadorTiposConocidos.Aplicar(lFabrica.Endpoint);
            Channel = lFabrica.CreateChannel();
            // The factory serves only this channel, so it goes when the channel is closed or aborted.
            ((ICommunicationObject)Channel).Closed += delegate { lFabrica.Abort(); };
        }
    }

    /// <summary>
    /// Mono's formatter leaves out the ServiceKnownType list of a synchronous operation, so an
    /// object[] sent as object can't cross the wire. This behavior hands that list to the
    /// serializer of every operation of the endpoint.
    /// </summary>
    public class SerializadorTiposConocidos : DataContractSerializerOperationBehavior
    {
        private readonly OperationDescription g_operacion;

        private SerializadorTiposConocidos(OperationDescription pOperacion) : base(pOperacion)
        {
            g_operacion = pOperacion;
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            return base.CreateSerializer(type, name, ns, g_operacion.KnownTypes);
        }

        public static void Aplicar(ServiceEndpoint pEndpoint)
        {
            foreach (OperationDescription lOperacion in pEndpoint.Contract.Operations)
            {
                lOperacion.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                lOperacion.Behaviors.Add(new SerializadorTiposConocidos(lOperacion));
            }
        }
    }
}
