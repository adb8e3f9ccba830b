/*
 * Strips the password from BrainMap.db by opening it with a password and setting an empty one. If
 * that open fails with the encrypted-or-not-a-database error, it opens the file with no password
 * and clears the password again.
 */
using System;
using System.Data.SQLite;

namespace BrainMapDBDeEncrypted
{
    class Program
    {
        static void Main(string[] args)
        {
            try
            {
                string connString = @"Data Source=BrainMap.db;Password=YOUR_PASSWORD";

                var conn = new SQLiteConnection(connString);
                conn.Open();
                // An empty string removes encryption, and the connection must already be open.
                conn.ChangePassword("");
                conn.Close();
            }
            catch (Exception Ex)
            {
                // The error is chosen by message text, and any other exception is dropped with no
                // output.
                if (Ex.Message.Contains("file is encrypted or is not a database"))
                {
                    // Already De-Encrypted.
                    string connString = @"Data Source=BrainMap.db;"; //No password defined
                    var conn = new SQLiteConnection(connString);
                    conn.Open();
                    conn.ChangePassword(""); //Maybe this is unnecessary. I suppose, but let's be safe.
                    conn.Close();
                }
            }
        }
    }
}
