/*
 * A page that builds a Grid from the current request during Load and exposes the resulting data
 * document as raw XML through ToXml.
 */
namespace ISVLookup
{
    using System;
    using System.Web;
    using System.Web.UI;

    public class RetrieveMultiple : Page
    {
        /// <summary>
        /// Initialised here so ToXml has a document to call even if Load never replaced it.
        /// </summary>
        private DataDocument _data = new DataDocument();

        private void Page_Load(object sender, EventArgs e)
        {
            Grid grid = new Grid(base.Server, base.Request);
            _data  = grid.GetDataDocument();
        }

        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            base.Load += new EventHandler(this.Page_Load);
        }

        public string ToXml()
        {
            return _data.ToRawXml();
        }
    }
}
