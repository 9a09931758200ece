// Stands in for DevExpress WinForms: namespace DevExpress.XtraMap. The map holds its layers and their
// providers; no tiles are fetched (the map shows empty).
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.XtraMap
{
    public enum BingMapKind { Area, Road, Hybrid }
    public enum ConnectionProtocol { Http, Https }

    public abstract class MapDataProviderBase
    {
    }

    public class BingMapDataProvider : MapDataProviderBase
    {
        public string BingKey { get; set; }
        public BingMapKind Kind { get; set; }
        public ConnectionProtocol ConnectionProtocol { get; set; }
    }

    public class WmsDataProvider : MapDataProviderBase
    {
    }

    public class ImageLayer
    {
        public MapDataProviderBase DataProvider { get; set; }
    }

    public class MapControl : Control, ISupportInitialize
    {
        public List<ImageLayer> Layers { get; } = new List<ImageLayer>();
        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace DevExpress.XtraMap.Native { internal static class NamespaceAnchor { } }
