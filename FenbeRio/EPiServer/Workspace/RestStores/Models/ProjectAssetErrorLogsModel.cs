/*
 * Defines the row and page shapes for an asset error-log table and its CSV export. Each
 * ProjectAssetErrorLogsModel is one row. Eight of its properties carry both a CsvColumnName header
 * and a ColumnOrder position from 1 to 8, while Location, ProjectId and Created carry neither.
 * ProjectAssetErrorLogsListModel wraps one page of rows with the draw, start and length values and
 * the total and filtered record counts. Its members keep lowercase names, so any serializer that
 * uses property names emits them unchanged. The two attribute classes only store the value passed
 * to their constructors; nothing here reads them back.
 */
using System;
using System.Collections.Generic;

namespace FenbeRio.EPiServer.Workspace.RestStores.Models
{
    /// <summary>
    /// Model entity for asset error log table
    /// </summary>
    public class ProjectAssetErrorLogsModel
    {
        /// <summary>
        /// Location
        /// </summary>
        /// <value>The location.</value>
        public string Location { get; set; }

        /// <summary>
        /// Id
        /// </summary>
        /// <value>The id.</value>
        [CsvColumnName("AssetId")]
        [ColumnOrder(1)]
        public string AssetID { get; set; }

        /// <summary>
        /// Name
        /// </summary>
        /// <value>The asset name.</value>
        [CsvColumnName("AssetName")]
        [ColumnOrder(2)]
        public string Name { get; set; }

        /// <summary>
        /// Type
        /// </summary>
        /// <value>The asset type.</value>
        [CsvColumnName("AssetType")]
        [ColumnOrder(3)]
        public string Type { get; set; }

        /// <summary>
        /// Status
        /// </summary>
        /// <value>The status.</value>
        [CsvColumnName("Status")]
        [ColumnOrder(4)]
        public string Status { get; set; }

        /// <summary>
        /// CreateDate
        /// </summary>
        /// <value>The created.</value>
        [CsvColumnName("Created")]
        [ColumnOrder(5)]
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// ProjectName
        /// </summary>
        /// <value>The project name.</value>
        [CsvColumnName("ProjectName")]
        [ColumnOrder(6)]
        public string ProjectName { get; set; }

        /// <summary>
        /// Error message
        /// </summary>
        /// <value>The error details.</value>
        [CsvColumnName("ErrorDetails")]
        [ColumnOrder(7)]
        public string ErrorDetails { get; set; }

        /// <summary>
        /// Link
        /// </summary>
        /// <value>The link.</value>
        [CsvColumnName("Link")]
        [ColumnOrder(8)]
        public string Link { get; set; }

        /// <summary>
        /// ProjectId
        /// </summary>
        /// <value>The project id.</value>
        public string ProjectId { get; set; }

        /// <summary>
        /// Created
        /// </summary>
        /// <value>The created.</value>
        public TypeDateTime Created { get; set; }
    }

    /// <summary>
    /// ProjectAssetErrorLogsListModel
    /// </summary>
    public class ProjectAssetErrorLogsListModel
    {
        /// <summary>
        /// Gets or sets the draw.
        /// </summary>
        /// <value>
        /// The draw.
        /// </value>
        public int draw { get; set; }

        /// <summary>
        /// Gets or sets the start.
        /// </summary>
        /// <value>
        /// The start.
        /// </value>
        public int start { get; set; }

        /// <summary>
        /// Gets or sets the length.
        /// </summary>
        /// <value>
        /// The length.
        /// </value>
        public int length { get; set; }

        /// <summary>
        /// Gets or sets the records total.
        /// </summary>
        /// <value>
        /// The records total.
        /// </value>
        public int recordsTotal { get; set; }

        /// <summary>
        /// Data
        /// </summary>
        /// <value>The data.</value>
        public List<ProjectAssetErrorLogsModel> data { get; set; }

        /// <summary>
        /// Gets or sets the records filtered.
        /// </summary>
        /// <value>
        /// The records filtered.
        /// </value>
        public int recordsFiltered { get; set; }
    }

    /// <summary>
    /// We use this attribute to get the order of columns.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Field | System.AttributeTargets.Property)]
    class ColumnOrderAttribute : System.Attribute
    {
        /// <summary>
        /// Stores the position as given with no range check, so duplicate or missing positions are
        /// accepted; the values used in this file run from 1 to 8.
        /// </summary>
        public ColumnOrderAttribute(int columnOrder)
        {
            ColumnOrder = columnOrder;
        }

        /// <summary>
        /// Get-only, so the order is fixed once the attribute is constructed.
        /// </summary>
        public int ColumnOrder { get; }
    }

    /// <summary>
    /// We use this attribute to rename columns when exporting to CSV.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Field | System.AttributeTargets.Property)]
    class CsvColumnNameAttribute : System.Attribute
    {
        /// <summary>
        /// Stores the header text as given; null or empty names are not rejected.
        /// </summary>
        public CsvColumnNameAttribute(string csvColumnName)
        {
            CsvColumnName = csvColumnName;
        }

        /// <summary>
        /// For example, the AssetID property is given the header "AssetId", and Created is given
        /// the header for CreateDate.
        /// </summary>
        public string CsvColumnName { get; }
    }
}
