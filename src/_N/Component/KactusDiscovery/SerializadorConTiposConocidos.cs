using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel.Description;

namespace KactusDiscovery
{
    // Mono no pasa los ServiceKnownType de las operaciones síncronas al DataContractSerializer
    // (un object[] enviado como object no viaja); este comportamiento se los pasa
    public class SerializadorConTiposConocidos : DataContractSerializerOperationBehavior
    {
        private OperationDescription g_operacion;

        public SerializadorConTiposConocidos(OperationDescription pOperacion) : base(pOperacion)
        {
            g_operacion = pOperacion;
        }

        /// <summary>
        /// The knownTypes argument is ignored and the operation's own KnownTypes are used instead,
        /// so an object[] sent as object can be read.
        /// </summary>
        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            return base.CreateSerializer(type, name, ns, g_operacion.KnownTypes);
        }

        public static void Aplicar(ContractDescription pContrato)
        {
            foreach (OperationDescription l_operacion in pContrato.Operations)
            {
                // The stock behavior is removed first so this one is the only serializer behavior
                // left. Aplicar must run before the channel is created or the host opened.
                l_operacion.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                l_operacion.Behaviors.Add(new SerializadorConTiposConocidos(l_operacion));
            }
        }
    }
}
