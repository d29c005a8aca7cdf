using System;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace GloryBridge {
	public partial class FormMain : Form {
		public Nancy.Hosting.Self.NancyHost nancyHost;

		public FormMain() {
			InitializeComponent();
		}

		public void Log(string mensaje) {
			escribir(this.txtLog, mensaje);
		}

		public void LogError(string mensaje) {
			escribir(this.txtLogError, mensaje);
		}

		/// <summary>
		/// The HTTP requests log from worker threads; their lines are handed to the window's thread.
		/// </summary>
		void escribir(TextBox caja, string mensaje) {
			if(this.InvokeRequired) {
				this.BeginInvoke(new Action<TextBox, string>(escribir), caja, mensaje);
				return;
			}
			caja.AppendText(DateTime.Now.ToString("HH:mm:ss") + " " + mensaje + Environment.NewLine);
		}

		/// <summary>
		/// A failed start goes to the error provider, which stops the service and may start it again.
		/// </summary>
		public void IniciaServicioAsync() {
			Task.Run(() => {
				try {
					nancyHost.Start();
					Log("Servicio en ejecución");
				} catch(Exception ex) {
					ICSSingleton.Instance._errorProvider(this, ex);
				}
			});
		}

		public void PararServicio() {
			if(nancyHost != null) {
				nancyHost.Stop();
				Log("Servicio detenido");
			}
		}

		public void MostrarIcono() {
			this.notifyIcon.Visible = true;
		}

		void mnuConfiguracion_Click(object sender, EventArgs e) {
			FormConfig formConfig = new FormConfig();
			formConfig.saveConfigAction(guardado => Program.ReiniciarServicio());
			formConfig.Show();
		}

		void mnuSalir_Click(object sender, EventArgs e) {
			Program.Cerrar();
		}

		void notifyIcon_DoubleClick(object sender, EventArgs e) {
			this.Show();
			this.Activate();
		}

		/// <summary>
		/// Closing the window only hides it; the program goes on in the tray until Salir.
		/// </summary>
		void FormMain_FormClosing(object sender, FormClosingEventArgs e) {
			if(e.CloseReason == CloseReason.UserClosing) {
				e.Cancel = true;
				this.Hide();
			}
		}
	}
}
