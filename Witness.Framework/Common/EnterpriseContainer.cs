using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Linq;

namespace Witness.Framework.Common.Enterprise
{
    /// <summary>
    /// A MEF container over the program folder's modules, with instances registered by hand.
    /// </summary>
    public class EnterpriseContainer
    {
        private readonly Dictionary<Type, Type> _typeMap = new Dictionary<Type, Type>();
        private ComposablePartCatalog _catalog;
        private CompositionContainer _container;

        /// <summary>
        /// Catalogs the parts in the program folder's files that match the pattern.
        /// </summary>
        public void Initialise(string filePattern)
        {
            _catalog = new DirectoryCatalog(AppDomain.CurrentDomain.BaseDirectory, filePattern);
            _container = new CompositionContainer(_catalog);
        }

        /// <summary>
        /// Maps an interface to the class that serves it, so a registered instance of the class is
        /// exported for the interface too.
        /// </summary>
        public void RegisterType<TInterface, TClass>() where TClass : TInterface
        {
            _typeMap[typeof(TInterface)] = typeof(TClass);
        }

        public void RegisterInstance(object instance)
        {
            var type = instance.GetType();
            var batch = new CompositionBatch();
            foreach (var contract in new[] { type }.Concat(_typeMap.Where(m => m.Value == type).Select(m => m.Key)))
            {
                var metadata = new Dictionary<string, object>
                {
                    { CompositionConstants.ExportTypeIdentityMetadataName, AttributedModelServices.GetTypeIdentity(contract) }
                };
                batch.AddExport(new Export(AttributedModelServices.GetContractName(contract), metadata, () => instance));
            }
            _container.Compose(batch);
        }

        public void ComposeParts(object part)
        {
            _container.ComposeParts(part);
        }

        /// <summary>
        /// The contract names of the catalogued exports of the given type.
        /// </summary>
        public IEnumerable<string> ExportsOfType(Type type)
        {
            var identity = AttributedModelServices.GetTypeIdentity(type);
            return _catalog.Parts.AsEnumerable()
                .SelectMany(p => p.ExportDefinitions)
                .Where(e => e.Metadata.TryGetValue(CompositionConstants.ExportTypeIdentityMetadataName, out var id) && (string)id == identity)
                .Select(e => e.ContractName)
                .ToList();
        }

        public T Resolve<T>(string contractName)
        {
            return _container.GetExportedValue<T>(contractName);
        }
    }
}
