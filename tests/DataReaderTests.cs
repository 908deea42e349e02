/*
 * Checks Common.DataReaderHasColumn against a live reader. A Python stub that speaks the SQL
 * Server protocol is started on a free loopback port. A SqlClient connection then runs one query
 * against it, and the stub is killed whatever the outcome. The test needs python3 on the path and
 * sqlserver.py beside the test binaries.
 */
using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using FogofDM;
using Xunit;

namespace Tests
{
    public class DataReaderTests
    {
        /// <summary>Starts stubs/sqlserver.py on a free port of 127.0.0.1 and waits until it listens.</summary>
        static Process StartServer(out int port)
        {
            // Port 0 lets the operating system choose a free port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // The listener is stopped so that the script can bind the same port.
            listener.Stop();
            string script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sqlserver.py");
            var server = Process.Start(new ProcessStartInfo("python3", script + " " + port) { UseShellExecute = false });
            // Polls up to 100 times, 50 ms apart, about five seconds, until a TCP connect
            // succeeds, which means the stub is listening.
            for (int i = 0; i < 100; i++)
            {
                try { using (new TcpClient("127.0.0.1", port)) return server; }
                catch (SocketException) { Thread.Sleep(50); }
            }
            // Returns the process even if it never listened, so that case surfaces as a failure at
            // connection.Open.
            return server;
        }

        [Fact]
        public void DataReaderHasColumnFindsQueriedColumnsInAnyCase()
        {
            Process server = StartServer(out int port);
            try
            {
                // Pooling=false makes each Open build a new connection to this run's port.
                using (var connection = new SqlConnection("Data Source=127.0.0.1," + port + ";User ID=sa;Password=x;Encrypt=false;Pooling=false"))
                {
                    connection.Open();
                    // The aliases set the column names the reader reports.
                    using (var command = new SqlCommand("SELECT 'Orc' AS MonsterName, 7 AS HitPoints", connection))
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        // Lookups ignore case: "monstername" and "HITPOINTS" both match the
                        // aliased columns.
                        Assert.True(Common.DataReaderHasColumn(reader, "monstername"));
                        Assert.True(Common.DataReaderHasColumn(reader, "HITPOINTS"));
                        Assert.False(Common.DataReaderHasColumn(reader, "Armor"));
                    }
                }
            }
            finally
            {
                // Runs even when an assertion fails, so no stub process outlives the test.
                server.Kill();
            }
        }
    }
}
