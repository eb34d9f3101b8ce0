/*
 * Reads a DataRow column as text, with database nulls becoming an empty string.
 */
using System;
using System.Data;

namespace ExtendMethodsData
{
    public static class ExtendMethods
    {
        public static string getString(this DataRow row, string column)
        {
            return row[column] == DBNull.Value ? "" : row[column].ToString();
        }
    }
}
