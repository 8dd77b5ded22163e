// Parte del reemplazo de KactusDiscovery: el WCF de Mono lee [ServiceKnownType] en cada OperationDescription.KnownTypes,
// pero no los entrega al serializador de una operación síncrona; esta clase se los entrega (cliente y servidor stand-in).
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel.Description;

namespace KactusDiscovery
{
    public class KnownTypesBehavior : DataContractSerializerOperationBehavior
    {
        private readonly OperationDescription operation;

        private KnownTypesBehavior(OperationDescription pOperation) : base(pOperation)
        {
            operation = pOperation;
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            return base.CreateSerializer(type, name, ns, operation.KnownTypes);
        }

        /// <summary>
        /// Reemplaza el comportamiento de serialización de cada operación del endpoint
        /// </summary>
        public static void Apply(ServiceEndpoint pEndpoint)
        {
            foreach (OperationDescription op in pEndpoint.Contract.Operations)
            {
                op.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                op.Behaviors.Add(new KnownTypesBehavior(op));
            }
        }
    }
}
