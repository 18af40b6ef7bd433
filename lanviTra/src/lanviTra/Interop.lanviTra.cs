namespace lanviTra {
    internal sealed partial class _IPSCPrinterEvents_EventProvider : _IPSCPrinterEvents_Event, System.IDisposable {
        // Connection point/container 
        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;

        // Event _IPSCPrinterEvents_EventProvider subscribers 
        private System.Collections.ArrayList m_aEventSinkHelpers;

        // Connection point for the _IPSCPrinterEvents_Event source interface 
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;
        private void Init() {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint pPoint = null;
            System.Guid tmp = new System.Guid(0x60543E53, 0xD9B3, 0x4A9F, 0xBD, 0x7C, 0x43, 0x29, 0x22, 0x41, 0x0A, 0x8C);
            // A failing HRESULT, such as the component exposing no source for this interface ID,
            // surfaces as a COMException.
            m_ConnectionPointContainer.FindConnectionPoint(ref tmp, out pPoint);
            m_ConnectionPoint = pPoint;
            // The subscriber list exists only after Init runs; it stays null until then.
            m_aEventSinkHelpers = new System.Collections.ArrayList();
        }

        // Constructor, keep the IConnectionPointContainer 
        public _IPSCPrinterEvents_EventProvider(object server) {
            // Throws InvalidCastException if server does not implement IConnectionPointContainer;
            // the connection point is looked up only later, in Init.
            m_ConnectionPointContainer = ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(server));
        }

        public void Dispose() {
            // There is no finalizer work to run, so the finalizer is not needed either.
            System.GC.SuppressFinalize(this);
        }
    }
}
