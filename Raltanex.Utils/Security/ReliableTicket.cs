/*
 * Signs and verifies an XML ticket whose root holds one ReliableData element and one Signature
 * element. SignTicket and VerifyTicket both reduce ReliableData to the same text, encode it as
 * UTF-16 and pass it to RSAHelper, signing with a PFX or verifying with a certificate, while
 * Signature carries the result in Base64. Because both sides rebuild that text, any change to
 * GetReliableDataText invalidates signatures already issued.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace Raltanex.Utils.Security
{
    public class ReliableTicket
    {
        private const string ENAME_RELIABLE_DATA = "ReliableData";
        private const string ENAME_SIGNATURE = "Signature";

        /// <summary>
        /// Returns ReliableData when the signature checks out, otherwise null; a Signature value
        /// that is not Base64 throws FormatException.
        /// </summary>
        public XElement VerifyTicket(XDocument xmlDocument, byte[] cerFileRawData)
        {
            XElement reliableDataElement;
            XElement signatureElement;
            StringBuilder sb = GetReliableDataText(xmlDocument, out reliableDataElement, out signatureElement);
            byte[] data = Encoding.Unicode.GetBytes(sb.ToString());
            byte[] signature = Convert.FromBase64String(signatureElement.Value);
            if (RSAHelper.VerifyDataWithPFX(data, signature, cerFileRawData))
                return reliableDataElement;
            return null;
        }

        /// <summary>
        /// Writes into the given document and returns that same instance; Signature lies outside
        /// ReliableData, so setting it leaves the signed text unchanged.
        /// </summary>
        public XDocument SignTicket(XDocument xmlDocument, byte[] pfxFileRawData, string pfxPassword)
        {
            XElement reliableDataElement;
            XElement signatureElement;
            StringBuilder sb = GetReliableDataText(xmlDocument, out reliableDataElement, out signatureElement);
            byte[] data = Encoding.Unicode.GetBytes(sb.ToString());
            byte[] signature = RSAHelper.SignDataWithPFX(data, pfxFileRawData, pfxPassword);
            signatureElement.Value = Convert.ToBase64String(signature);
            return xmlDocument;
        }

        private StringBuilder GetReliableDataText(XDocument xmlDocument, out XElement reliableDataElement, out XElement
            signatureElement)
        {
            // Only direct children of the root count, matched by full name, so a namespaced
            // element does not match; anything but exactly one of each throws.
            var reliableDataElements = xmlDocument.Root.Nodes().Where(node => node.NodeType == XmlNodeType.Element && ((XElement)node).Name.ToString() == ENAME_RELIABLE_DATA).Select(node => (XElement)node).ToList();
            if (reliableDataElements.Count != 1)
                throw new Exception("Reliable ticket xml is not valid. Invalid ReliableData element count.");

            var signatureElements = xmlDocument.Root.Nodes().Where(node => node.NodeType == XmlNodeType.Element && ((XElement)node).Name.ToString() == ENAME_SIGNATURE).Select(node => (XElement)node).ToList();
            if (signatureElements.Count != 1)
                throw new Exception("Reliable ticket xml is not valid. Invalid Signature element count.");

            reliableDataElement = reliableDataElements.First();
            signatureElement = signatureElements.First();
            StringBuilder sb = new StringBuilder();

            // Each non-empty text or CDATA node in document order becomes <parent>trimmed
            // value</parent>, then each attribute becomes <element name="value" />; <ReliableData
            // a="1"><U>x</U></ReliableData> gives <U>x</U><ReliableData a="1" />. Nesting itself
            // is not part of the text.
            reliableDataElement.DescendantNodesAndSelf().Where(node => (node.NodeType == XmlNodeType.Text || node.NodeType == XmlNodeType.CDATA) && !String.IsNullOrEmpty(((XText)node).Value)).ToList().ForEach(node =>
            {
                sb.AppendFormat("<{0}>{1}</{2}>", ((XText)node).Parent.Name, ((XText)node).Value.Trim(),
                    ((XText)node).Parent.Name);
            });
            reliableDataElement.DescendantsAndSelf().Attributes().ToList().ForEach(attribute =>
            {
                sb.AppendFormat("<{0} {1}=\"{2}\" />", attribute.Parent.Name, attribute.Name, attribute.Value);
            });
            return sb;
        }
    }
}
