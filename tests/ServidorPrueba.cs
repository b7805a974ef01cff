/*
 * Runs the test server as a mono child process on a free local port and collects its output lines,
 * so tests can wait for what it prints on startup and on each call. The constructor starts it
 * once, Esperar polls the lines, Detener kills the process and clears them, and Dispose stops it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace KNmRangoBD.Tests
{
    /// <summary>
    /// Inicia el stand-in del Servidor de Aplicaciones con Mono y lee su salida
    /// </summary>
    public sealed class ServidorPrueba : IDisposable
    {
        private readonly List<string> lineas = new List<string>();
        private Process proceso;

        public string Puerto { get; }

        public ServidorPrueba()
        {
            // Port 0 lets the system pick a free port, and the listener is stopped so the server
            // can bind that port.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            Puerto = ((IPEndPoint)libre.LocalEndpoint).Port.ToString();
            libre.Stop();
            Iniciar();
        }

        /// <summary>
        /// Inicia el stand-in en el puerto y espera su línea de escucha
        /// </summary>
        public void Iniciar()
        {
            string baseDir = AppContext.BaseDirectory;
            // The parent of, for example, bin/Debug/<framework>/ is Debug, so the server is taken
            // from the same build configuration.
            string configuracion = new DirectoryInfo(baseDir).Parent.Name;
            string exe = Path.GetFullPath(Path.Combine(baseDir, "../../../../stubs/KNmRangoWCF/bin", configuracion, "net48/KNmRangoWCF.exe"));

            ProcessStartInfo info = new ProcessStartInfo("mono", exe + " " + Puerto + " Empleados Cargos")
            {
                RedirectStandardOutput = true,
                UseShellExecute = false
            };
            proceso = new Process { StartInfo = info };
            // Lines arrive on another thread, so every access to the list locks it.
            proceso.OutputDataReceived += (s, e) => { if (e.Data != null) lock (lineas) lineas.Add(e.Data); };
            proceso.Start();
            proceso.BeginOutputReadLine();
            // Start returns before the server listens, so this waits for its listening line.
            Esperar("Escuchando en net.tcp://localhost:" + Puerto + "/KNmRangoWCF");
        }

        /// <summary>
        /// Espera una línea de la salida del stand-in
        /// </summary>
        public void Esperar(string linea)
        {
            // 200 polls of 50 ms give about ten seconds, with exact line matches only.
            for (int i = 0; i < 200; i++)
            {
                lock (lineas)
                    if (lineas.Contains(linea))
                        return;
                Thread.Sleep(50);
            }
            lock (lineas)
                throw new TimeoutException("Sin la línea '" + linea + "' en: " + string.Join(" | ", lineas));
        }

        /// <summary>
        /// Detiene el stand-in
        /// </summary>
        public void Detener()
        {
            proceso.Kill();
            proceso.WaitForExit();
            // Cleared so later waits match only the next process's lines.
            lock (lineas)
                lineas.Clear();
        }

        public void Dispose()
        {
            Detener();
        }
    }
}
