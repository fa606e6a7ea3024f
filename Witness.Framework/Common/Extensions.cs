using System;
using System.IO;
using System.Linq.Expressions;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Witness.Framework.Common.Extensions
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// Calls notify with the name of the property that the expression selects.
        /// </summary>
        public static void Notify<T, TProp>(this T source, Action<string> notify, Expression<Func<T, TProp>> property)
        {
            notify(((MemberExpression)property.Body).Member.Name);
        }

        /// <summary>
        /// The object serialised by XmlSerializer as a UTF-8 XML document.
        /// </summary>
        public static string ToXMLDocumentString<T>(this T source)
        {
            var serializer = new XmlSerializer(source.GetType());
            using (var stream = new MemoryStream())
            {
                using (var writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = true }))
                {
                    serializer.Serialize(writer, source);
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }
    }
}
