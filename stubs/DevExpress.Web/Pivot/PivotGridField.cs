// Stand-in for the DevExpress ASP.NET pivot grid field (PivotGridField and its collection), written
// from the suite's caller (040 PivotItem).
using System;
using System.Collections.ObjectModel;
using System.Linq;
using DevExpress.Utils;
using DevExpress.XtraPivotGrid;

namespace DevExpress.Web.ASPxPivotGrid
{
    public class PivotGridFieldOptions
    {
        public DefaultBoolean AllowFilter { get; set; } = DefaultBoolean.Default;

        public DefaultBoolean AllowSort { get; set; } = DefaultBoolean.Default;
    }

    public class PivotGridField
    {
        public PivotGridField()
        {
            Visible = true;
            CellFormat = new FormatInfo();
            ValueFormat = new FormatInfo();
            Options = new PivotGridFieldOptions();
        }

        public string ID { get; set; }

        public string FieldName { get; set; }

        public string Caption { get; set; }

        public PivotArea Area { get; set; }

        public int AreaIndex { get; set; }

        public bool Visible { get; set; }

        public PivotSortOrder SortOrder { get; set; }

        public PivotGroupInterval GroupInterval { get; set; }

        public PivotSummaryType SummaryType { get; set; }

        /// <summary>The format of the cells of a data field.</summary>
        public FormatInfo CellFormat { get; }

        /// <summary>The format of a row or column field's values (its headers).</summary>
        public FormatInfo ValueFormat { get; }

        public PivotGridFieldOptions Options { get; }

        internal PivotGridFieldCollection Collection { get; set; }

        /// <summary>The type of the field's data (from the bound data source), null before binding.</summary>
        public Type DataType
        {
            get { return Collection == null || Collection.Owner == null ? null : Collection.Owner.GetFieldType(FieldName); }
        }

        /// <summary>Puts the field in an area at a place, moving the fields after it along.</summary>
        public void SetAreaPosition(PivotArea area, int areaIndex)
        {
            Area = area;
            if (Collection == null)
            {
                AreaIndex = areaIndex;
                return;
            }
            var others = Collection.Where(f => f != this && f.Area == area).OrderBy(f => f.AreaIndex).ToList();
            others.Insert(Math.Max(0, Math.Min(areaIndex, others.Count)), this);
            for (int i = 0; i < others.Count; i++)
            {
                others[i].AreaIndex = i;
            }
        }

        public override string ToString()
        {
            return Caption ?? FieldName;
        }
    }

    public class PivotGridFieldCollection : Collection<PivotGridField>
    {
        internal PivotGridFieldCollection(ASPxPivotGrid owner)
        {
            Owner = owner;
        }

        internal ASPxPivotGrid Owner { get; }

        /// <summary>The field with this ID or field name; null when there is none.</summary>
        public PivotGridField this[string name]
        {
            get { return this.FirstOrDefault(f => f.ID == name) ?? this.FirstOrDefault(f => f.FieldName == name); }
        }

        public void AddField(PivotGridField field)
        {
            Add(field);
        }

        protected override void InsertItem(int index, PivotGridField item)
        {
            item.Collection = this;
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            this[index].Collection = null;
            base.RemoveItem(index);
        }
    }
}
