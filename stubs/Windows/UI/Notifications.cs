// Stand-in for Windows.UI.Notifications and Windows.Data.Xml.Dom (toasts and their XML): the toast
// XML is really built and edited, a toast is accepted and not shown, since the Windows shell is not
// here.
using System;
using System.Text;
using Windows.Data.Xml.Dom;

namespace Windows.Data.Xml.Dom
{
    public interface IXmlNode
    {
        IXmlNode AppendChild(IXmlNode newChild);
    }

    public sealed class XmlElement : IXmlNode
    {
        internal XmlElement(System.Xml.XmlNode node) { Node = node; }

        internal System.Xml.XmlNode Node { get; }

        public IXmlNode AppendChild(IXmlNode newChild)
        {
            Node.AppendChild(XmlDocument.NodeOf(newChild));
            return newChild;
        }
    }

    public sealed class XmlText : IXmlNode
    {
        internal XmlText(System.Xml.XmlNode node) { Node = node; }

        internal System.Xml.XmlNode Node { get; }

        public IXmlNode AppendChild(IXmlNode newChild)
        {
            Node.AppendChild(XmlDocument.NodeOf(newChild));
            return newChild;
        }
    }

    public sealed class XmlNodeList
    {
        private readonly System.Xml.XmlNodeList nodes;

        internal XmlNodeList(System.Xml.XmlNodeList nodes) { this.nodes = nodes; }

        public IXmlNode this[int index] => new XmlElement(nodes[index]);
    }

    public sealed class XmlDocument
    {
        private readonly System.Xml.XmlDocument document = new System.Xml.XmlDocument();

        public void LoadXml(string xml) => document.LoadXml(xml);

        public string GetXml() => document.OuterXml;

        public XmlNodeList GetElementsByTagName(string tagName) => new XmlNodeList(document.GetElementsByTagName(tagName));

        public XmlText CreateTextNode(string data) => new XmlText(document.CreateTextNode(data));

        internal static System.Xml.XmlNode NodeOf(IXmlNode node)
            => node is XmlText text ? text.Node : ((XmlElement)node).Node;
    }
}

namespace Windows.UI.Notifications
{
    public enum ToastTemplateType
    {
        ToastText04 = 7,
    }

    public sealed class ToastNotification
    {
        public ToastNotification(XmlDocument content) { }
    }

    public sealed class ToastNotifier
    {
        internal ToastNotifier() { }

        public void Show(ToastNotification notification) { }
    }

    public static class ToastNotificationManager
    {
        private static readonly int[] TextLines = { 1, 2, 2, 3 };

        public static XmlDocument GetTemplateContent(ToastTemplateType type)
        {
            string name = type.ToString();
            StringBuilder xml = new StringBuilder("<toast><visual><binding template=\"").Append(name).Append("\">");
            if (name.StartsWith("ToastImage", StringComparison.Ordinal))
            {
                xml.Append("<image id=\"1\" src=\"\"/>");
            }
            int lines = TextLines[(int)type % 4];
            for (int i = 1; i <= lines; i++)
            {
                xml.Append("<text id=\"").Append(i).Append("\"></text>");
            }
            XmlDocument document = new XmlDocument();
            document.LoadXml(xml.Append("</binding></visual></toast>").ToString());
            return document;
        }

        public static ToastNotifier CreateToastNotifier(string applicationId) => new ToastNotifier();
    }
}
