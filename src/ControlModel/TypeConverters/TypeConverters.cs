/*
 * Property-grid converters for the control model: enum values by name, flags shown as Russian
 * words, and references to other controls of the report picked from a fixed list and stored by
 * name. The name-based converters share ControlNameConverter, whose subclasses only say which
 * controls to offer. The list, the lookup of a typed name and the display of a chosen control all
 * go through the one GetControls call, made with the control being edited. When that control's
 * root is not a Report, both subclasses offer an empty list, so nothing can be chosen.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace torbetra.Common.ControlModel.TypeConverters
{
    /// <summary>
    /// Offers an enum's values by name.
    /// </summary>
    public class EnumTypeConverter : EnumConverter
    {
        public EnumTypeConverter(Type type) : base(type) { }
    }

    /// <summary>
    /// Shows a flag as "Да" or "Нет".
    /// </summary>
    public class BooleanTypeConverter : BooleanConverter
    {
        protected virtual string TrueText { get { return "Да"; } }
        protected virtual string FalseText { get { return "Нет"; } }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Only a bool going to a string is mapped here; every other pair falls through to
            // BooleanConverter.
            if (destinationType == typeof(string) && value is bool)
                return (bool)value ? TrueText : FalseText;
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Any string other than TrueText reads as false, so an empty or misspelled word gives
            // false rather than an error.
            if (value is string)
                return (string)value == TrueText;
            return base.ConvertFrom(context, culture, value);
        }
    }

    /// <summary>
    /// Shows a page's visibility as "Видима" or "Скрыта".
    /// </summary>
    public class CheckedTypeConverter : BooleanTypeConverter
    {
        /// <summary>
        /// Only the two words change, yet display and parsing both follow, since the base reads
        /// them through the virtual properties; here "Видима" parses as true.
        /// </summary>
        protected override string TrueText { get { return "Видима"; } }
        protected override string FalseText { get { return "Скрыта"; } }
    }

    /// <summary>
    /// Base of the converters that offer controls of the report by name.
    /// </summary>
    public abstract class ControlNameConverter : TypeConverter
    {
        protected abstract IEnumerable<BaseControl> GetControls(BaseControl instance);

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            // Exclusive values give a drop-down only, so a name not offered by GetControls cannot
            // be typed in.
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // The list is built afresh on each call, so pages or dictionaries added since the last
            // call appear at once.
            return new StandardValuesCollection(GetControls(context.Instance as BaseControl).ToList());
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // A name with no matching control gives null; if two controls share a name, the first
            // in GetControls order is taken.
            if (value is string)
                return GetControls(context.Instance as BaseControl).FirstOrDefault(c => c.Name == (string)value);
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // The grid shows the Name, and ConvertFrom looks up that same Name, which is how a
            // chosen control round-trips.
            if (destinationType == typeof(string) && value is BaseControl)
                return ((BaseControl)value).Name;
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    /// <summary>
    /// Offers the pages of the report a link may lead to.
    /// </summary>
    public class LinkPageConverter : ControlNameConverter
    {
        protected override IEnumerable<BaseControl> GetControls(BaseControl instance)
        {
            // The report is reached through Root from the edited control, so any page of the whole
            // report can be offered.
            Report report = instance.Root as Report;
            return report == null ? new List<BaseControl>() : ReportUtils.GetAllPages(report);
        }
    }
}

namespace torbetra.Common.ControlModel
{
    /// <summary>
    /// Offers the dictionaries of the report.
    /// </summary>
    public class DictionaryTypeConverter : TypeConverters.ControlNameConverter
    {
        protected override IEnumerable<BaseControl> GetControls(BaseControl instance)
        {
            Report report = instance.Root as Report;
            // Same rule on Root as LinkPageConverter, but it offers the dictionaries from the
            // report's metadata in place of its pages.
            return report == null ? new List<BaseControl>() : report.MetaData.Dictionarys.ToList();
        }
    }
}
