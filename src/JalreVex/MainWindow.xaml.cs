using System;
using System.Windows;
using System.ComponentModel;
using System.Diagnostics;
using System.Net.Http;
using System.Runtime.Serialization.Json;
using System.IO;
using System.Net;
using System.Text;

namespace JalreVex
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Fixed file name in the temp folder, used for the download, the launch and the delete on
        /// close, so each new download overwrites the previous one.
        /// </summary>
        private readonly string _Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "Rustdesk-host=sat01.support.example,key=SERVER_PUBLIC_KEY,.exe");
       
        public MainWindow()
        {
          InitializeComponent();
        }

        private void btnAbrirSoporteRemoto_Click(object sender, RoutedEventArgs e)
        {
          _DescargarRustDesk();
        }

        /// <summary>
        /// Descargar el soporte remoto
        /// </summary>
        private async void _DescargarRustDesk()
        {
            try
            {
                // The button stays hidden until the completion handler or an error path shows it
                // again, which blocks a second download from starting.
                btnAbrirSoporteRemoto.Visibility = Visibility.Hidden;
                tblockProgreso.Visibility = Visibility.Visible;
                tblockProgreso.Text = "Descargando...";

                string ultimaRelease = "https://api.github.com/repos/rustdesk/rustdesk/releases/latest";
                using (var httpClient = new HttpClient()) //Se usa un usin para que el httpClient se cierre una vez acabe
                {
                    //Se añade un user agent para que no de un error de petición de la API
                    httpClient.DefaultRequestHeaders.UserAgent.ParseAdd("request");
                    var apiResult = await httpClient.GetAsync(ultimaRelease);
                    // A non-2xx reply throws here and lands in the catch below.
                    apiResult.EnsureSuccessStatusCode();

                    var contenido = await apiResult.Content.ReadAsStringAsync(); //Contenido de la petición
                    Release release = DeserializeJson<Release>(contenido);

                    string downloadUrl = null;
                    //Recorremos la última release y sacamos el enlace de descarga
                    foreach (Asset asset in release.Assets)
                    {
                        // The first asset that passes both checks wins, in the order the API lists
                        // them. A null name or URL throws and is caught below.
                        if (asset.Name.EndsWith(".exe") && asset.BrowserDownloadUrl.EndsWith("_64.exe"))
                        {
                            downloadUrl = asset.BrowserDownloadUrl;
                            break;
                        }
                    }

                    if (downloadUrl == null)
                    {
                        btnAbrirSoporteRemoto.Visibility = Visibility.Visible;
                        tblockProgreso.Text = "";
                        MessageBox.Show("No se encontró un archivo EXE para Windows en la última release de RuskDesk.", "Error al descargar el archivo", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }

                    //Descargamos el archivo
                    var wc = new WebClient();
                    var directory = System.IO.Path.GetDirectoryName(_Path);
                    if (!System.IO.Directory.Exists(directory))
                    {
                        System.IO.Directory.CreateDirectory(directory);
                    }
                    // This returns as soon as the download starts. The rest of the flow runs in
                    // the progress and completion handlers.
                    wc.DownloadFileAsync(new Uri(downloadUrl), _Path);
                    wc.DownloadProgressChanged += Wc_DownloadProgressChanged;
                    wc.DownloadFileCompleted += Wc_DownloadFileCompleted;
                }
            }
            catch (Exception e)
            {
                // Reached on network, HTTP status and JSON errors, and also when the release has
                // no assets array, because the foreach then throws.
                btnAbrirSoporteRemoto.Visibility = Visibility.Visible;
                tblockProgreso.Text = "";

                MessageBox.Show("Error al descargar el archivo. " + e.Message, "Error al descargar el archivo", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Deserializar un JSON de la API de Github. La biblioteca DataContractJsonSerializer deserializa el JSON a un objeto
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="json"></param>
        /// <returns></returns>
        private T DeserializeJson<T>(string json)
        {
            // The serializer reads from a stream, so the text is turned back into UTF-8 bytes.
            using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(json)))
            {
                var serializer = new DataContractJsonSerializer(typeof(T));
                return (T)serializer.ReadObject(ms);
            }
        }

        /// <summary>
        /// Evento para indicar en el label el progreso de la descarga
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Wc_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // ProgressPercentage runs from 0 to 100, for example "Descargando 42%".
            tblockProgreso.Text = "Descargando " + e.ProgressPercentage.ToString() + "%";
        }

        /// <summary>
        /// Evento de cuando se ha completado la descarga
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void Wc_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            btnAbrirSoporteRemoto.Visibility = Visibility.Visible;
            tblockProgreso.Text = "";

            // Both checks must pass before the file is started.
            if (e.Error == null && System.IO.File.Exists(_Path))
            {
                Process.Start(_Path);
            }
            else
            {
                MessageBox.Show("Error al abrir el archivo de soporte remoto. El archivo no existe", "Error al abrir el programa de soporte remoto", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Evento de cerrar la ventana
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            //Buscamos los procesos de rustdesk activos y los matamos
            try
            {
                var rustDesk = Process.GetProcessesByName("RustDesk");
                foreach (Process p in rustDesk)
                {
                    // A failed Kill, such as on a process that has already exited, is ignored so
                    // the remaining processes are still tried.
                    try { p.Kill(); } catch { }
                }

                var rustdesk = Process.GetProcessesByName("rustdesk");
                foreach (Process p in rustdesk)
                {
                    try { p.Kill(); } catch { }
                }
            }
            catch { };

            //Eliminamos el archivo
            try
            {
                // Runs after the kills so the running copy is less likely to hold the file open.
                // Any failure is ignored so closing is never blocked.
                File.Delete(_Path);
            }
            catch { }
        }
    }
}
