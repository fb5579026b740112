/*
 * ASP.NET application class for the service: every lifecycle handler is empty, and the constructor
 * only creates a component container.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Security.Principal;

namespace ISVLookup.RelatedInformationService3 {
    public class Global : System.Web.HttpApplication {
        private System.ComponentModel.IContainer components = null;
        
        public Global() {
            InitializeComponent();
        }	
		
        /// <summary>
        /// ASP.NET binds these handlers by their Application_ and Session_ names, so renaming one
        /// stops it from being called.
        /// </summary>
        protected void Application_Start(Object sender, EventArgs e) {
        }
 
        /// <summary>
        /// Session_Start and Session_End only run when session state is enabled, and Session_End
        /// additionally requires in-process session mode.
        /// </summary>
        protected void Session_Start(Object sender, EventArgs e) {
        }
 
        protected void Application_BeginRequest(Object sender, EventArgs e) {
        }

        protected void Application_EndRequest(Object sender, EventArgs e) {
        }

        protected void Application_AuthenticateRequest(Object sender, EventArgs e) {
        }

        protected void Application_Error(Object sender, EventArgs e) {
        }

        protected void Session_End(Object sender, EventArgs e) {
        }

        protected void Application_End(Object sender, EventArgs e) {
        }

        #region Web Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {    
            this.components = new System.ComponentModel.Container();
        }
        #endregion
    }
}
