using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using EPiServer.Shell.Services.Rest;
using FenbeRio.EPiServer.Workspace.RestStores.Models;

namespace FenbeRio.EPiServer
{
    public static class CommonHelper
    {
        /// <summary>
        /// The newest entry of an asset's log: entries are written newest first and parted by
        /// Constants.Common.SeparateChars.
        /// </summary>
        public static string GetLatestAssetLog(string log)
        {
            if (string.IsNullOrEmpty(log))
                return log;
            int end = log.IndexOf(Constants.Common.SeparateChars, StringComparison.Ordinal);
            return (end < 0 ? log : log.Substring(0, end)).Trim();
        }

        public static string GetTrimmedOrEmptyString(string value)
        {
            return value?.Trim() ?? string.Empty;
        }
    }

    public static class CsvHelpers
    {
        public static string GetCsvHeader(IEnumerable<PropertyInfo> columns)
        {
            return string.Join(",", columns.Select(c => Escape(c.Name)));
        }

        public static string ToCsvString(object item, IEnumerable<PropertyInfo> columns)
        {
            // A date column (TypeDateTime) is written as its display text.
            return string.Join(",", columns.Select(c => c.GetValue(item)).Select(v => Escape(v is TypeDateTime date ? date.Display : Convert.ToString(v))));
        }

        /// <summary>A value holding a comma, quote or line break is quoted, its quotes doubled.</summary>
        private static string Escape(string value)
        {
            if (value == null)
                return string.Empty;
            return value.IndexOfAny(new[] { ',', '"', '\n', '\r' }) < 0 ? value : "\"" + value.Replace("\"", "\"\"") + "\"";
        }
    }

    public static class QueryableExtensions
    {
        /// <summary>
        /// Sorts by the property that the column names (ignoring case); an empty or unknown column
        /// leaves the order as it is. A date column (TypeDateTime) sorts by its timestamp.
        /// </summary>
        public static IQueryable<T> OrderBy<T>(this IQueryable<T> source, SortColumn sortColumn)
        {
            var property = string.IsNullOrEmpty(sortColumn?.ColumnName) ? null
                : typeof(T).GetProperty(sortColumn.ColumnName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            if (property == null)
                return source;
            var parameter = Expression.Parameter(typeof(T), "x");
            Expression value = Expression.Property(parameter, property);
            if (property.PropertyType == typeof(TypeDateTime))
                value = Expression.Property(value, nameof(TypeDateTime.Timestamp));
            var key = Expression.Lambda(value, parameter);
            var call = Expression.Call(typeof(Queryable), sortColumn.SortDescending ? "OrderByDescending" : "OrderBy",
                new[] { typeof(T), value.Type }, source.Expression, Expression.Quote(key));
            return source.Provider.CreateQuery<T>(call);
        }
    }
}
