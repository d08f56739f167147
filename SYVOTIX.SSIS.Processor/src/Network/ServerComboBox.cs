/*
 * Combo box that lists the server names a Servers object enumerates. Changing the server type or
 * domain refills the list only when AutoRefresh is on; otherwise the caller must call Refresh.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SYVOTIX.SSIS.Processor.Network
{
	public class ServerComboBox : ComboBox
	{
		private Servers servers;
		private bool autoRefresh;
		private bool refreshing = false;

		public ServerType ServerType
		{
			set
			{
				servers.Type = value;
				if (autoRefresh) Refresh();
			}
			get
			{
				return servers.Type;
			}
		}

		public string DomainName
		{
			set
			{
				servers.DomainName = value;
				if (autoRefresh) Refresh();
			}
			get
			{
				return servers.DomainName;
			}
		}

		public bool AutoRefresh
		{
			get { return autoRefresh; }
			set { autoRefresh = value; }
		}

		public ServerComboBox() : base()
		{
			InitializeComponent();

			servers = new Servers();
			autoRefresh = false;
		}


		private void InitializeComponent()
		{
			this.Name = "ServerComboBox";
			this.Size = new System.Drawing.Size(168, 24);
		}
	
		public override void Refresh()
		{
			base.Refresh ();
			// Mono's ComboBox calls Refresh() itself, from its constructor (before servers is
			// set), Items.Clear() and EndUpdate(): the list is filled once.
			if (servers == null || refreshing) return;
			// Set before the list changes so that the nested Refresh calls return at once.
			refreshing = true;

			// BeginUpdate and EndUpdate hold off repainting while the items are replaced in one
			// batch.
			this.BeginUpdate();
			this.Items.Clear();
            
			foreach (string server in servers)
				this.Items.Add(server);
			
			this.EndUpdate();
			refreshing = false;
		}
	}
}
