using System;
using System.Collections.Generic;
using Evtenia.Management.Protocol.Parser;

namespace Evtenia.Management.Sddma
{
    public partial class ProductReleasesDataObjectUpdater
    {
        /// <summary>
        /// Reads the values of a structured attribute node (a release tag or a resubscription) in the order of
        /// <paramref name="parts"/>, stopping at the first element the node does not hold.
        /// </summary>
        /// <returns>null when the node is not a <typeparamref name="NodeType"/>; else the values found, fewer than
        /// the parts when an element is missing.</returns>
        private static string[] ExtractStructuredData<NodeType>(object node, string[] parts)
            where NodeType : StructuredAttribute
        {
            NodeType structured = node as NodeType;
            if (structured == null) return null;

            List<string> items = new List<string>();
            foreach (string part in parts)
            {
                StructuredElement element = Array.Find(structured.element ?? new StructuredElement[0],
                                                       match => match.name == part);
                if (element == null || element.Item == null) break;
                items.Add(element.Item.value);
            }
            return items.ToArray();
        }
    }
}
