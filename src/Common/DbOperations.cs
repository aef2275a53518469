/*
 * Stores the app's saved conversions and opened books in one SQLite file through sqlite-net. Each
 * method opens its own connection, does one operation and disposes it, so no connection is held
 * between calls. CreateDatabase creates both tables; the other methods assume they exist, and if
 * they don't the failure is caught and reported like any other. Reads give null on failure, and
 * writes only report.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SQLite;

namespace TextVoiceG.Common
{
    /// <summary>
    /// The app's SQLite database, kept in the app's files folder: saved conversions (notes) and
    /// opened books. Failures are reported and give null, so callers keep what they show.
    /// </summary>
    internal static class DbOperations
    {
        static string DbPath
        {
            // Computed on each access from the application context's files folder.
            get { return Path.Combine(Android.App.Application.Context.FilesDir.AbsolutePath, "TextVoice.db3"); }
        }

        static void Report(Exception ex)
        {
            // Builds the same HTML-joined report body as the activities and passes it to
            // ReportError.SendError.
            ReportError.SendError(ex.ToString() + "<br /><br />" + Convert.ToString(ex.Message) + "<br /><br />" + Convert.ToString(ex.StackTrace) + "<br /><br />" + Convert.ToString(ex.Source));
        }

        public static void CreateDatabase()
        {
            try
            {
                using (var db = new SQLiteConnection(DbPath))
                {
                    // sqlite-net creates a table only when it is missing, so calling this on every
                    // start keeps existing rows.
                    db.CreateTable<TbConversions>();
                    db.CreateTable<TbBookDetail>();
                }
            }
            catch (Exception ex)
            {
                Report(ex);
            }
        }

        public static void InsertInToDb(TbConversions conversion)
        {
            try
            {
                using (var db = new SQLiteConnection(DbPath))
                {
                    db.Insert(conversion);
                }
            }
            catch (Exception ex)
            {
                Report(ex);
            }
        }

        /// <summary>
        /// In insertion order, oldest first.
        /// </summary>
        public static List<TbConversions> GetOldConversions()
        {
            try
            {
                using (var db = new SQLiteConnection(DbPath))
                {
                    // ToList runs the query inside the using block, before the connection is
                    // closed.
                    return db.Table<TbConversions>().ToList();
                }
            }
            catch (Exception ex)
            {
                Report(ex);
                // Null rather than an empty list, so callers can tell a failure from a table with
                // no rows.
                return null;
            }
        }

        public static void DeletOldConversions(int id)
        {
            try
            {
                using (var db = new SQLiteConnection(DbPath))
                {
                    // Deletes by primary key; an id with no row deletes nothing.
                    db.Delete<TbConversions>(id);
                }
            }
            catch (Exception ex)
            {
                Report(ex);
            }
        }

        public static List<TbBookDetail> GetBookDetails()
        {
            try
            {
                using (var db = new SQLiteConnection(DbPath))
                {
                    // Table order, as with the conversions above; the book list screen shows the
                    // rows in this order.
                    return db.Table<TbBookDetail>().ToList();
                }
            }
            catch (Exception ex)
            {
                Report(ex);
                return null;
            }
        }

        /// <summary>
        /// Sets the book's id to the new row's id.
        /// </summary>
        public static void InsertBookDetail(TbBookDetail book)
        {
            try
            {
                using (var db = new SQLiteConnection(DbPath))
                {
                    db.Insert(book);
                }
            }
            catch (Exception ex)
            {
                Report(ex);
            }
        }
    }
}
