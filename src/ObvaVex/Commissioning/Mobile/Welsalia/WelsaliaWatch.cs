/*
 * Connects one parameter to an HTTP section named "@" plus the parameter name and listens to that
 * section's PropertyChanged; for example, parameter Temp maps to @Temp. TryParse converts a raw
 * value into a ValueUnion according to the watch's DataKind. Write queues a new section with the
 * same name and the given value on the manager.
 */
using ObvaVex.Commissioning.Mobile.Http;
using ObvaVex.Commissioning.WebServices;
using ObvaVex.Targeting;
using System;

namespace ObvaVex.Commissioning.Mobile.Welsalia
{
    public class WelsaliaWatch : BaseHttpWatch
    {
        public WelsaliaWatch(BaseHttpManager baseHttpManager, ParameterInfo parameterInfo)
            : base(baseHttpManager, parameterInfo)
        {
            this.HttpSection = new HttpSection("@" + parameterInfo.Name );
            this.HttpSection.PropertyChanged += HttpSection_PropertyChanged;
        }

        public override bool TryParse(object val, out ValueUnion? result)
        {
            result = null;

            // A null value is accepted as a success with a null result.
            if (val == null)
            {
                return true;
            }

            ValueUnion valueUnion = new ValueUnion();

            try
            {
                // The kind checks are independent, so a DataKind other than LINT, STRING, LREAL or
                // BOOL falls through and returns true with a default ValueUnion.
                if (this.DataKind == DataKind.LINT)
                {
                    // Numbers are parsed from their ToString text using the current culture, so a
                    // double 3.0 becomes "3" and parses, while 3.5 fails.
                    if (!Int64.TryParse(val?.ToString(), out valueUnion.LINT))
                    {
                        return false;
                    }
                }

                if (this.DataKind == DataKind.STRING)
                {
                    // A value that is not a string makes this cast throw, and the catch turns that
                    // into false.
                    valueUnion.STRING = (String) val;
                }

                if (this.DataKind == DataKind.LREAL)
                {
                    if (!Double.TryParse(val?.ToString(), out valueUnion.LREAL))
                    {
                        return false;
                    }
                }

                if (this.DataKind == DataKind.BOOL)
                {
                    // Boolean.TryParse accepts only the text true or false, ignoring case, so 1 or
                    // 0 fail.
                    if (!Boolean.TryParse(val?.ToString(), out valueUnion.BOOL))
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                
                return false;
            }

            result = valueUnion;

            return true;
        }

        public override bool Write(object val)
        {
            // Returns true whenever AddWriteSection returns without throwing, so the result
            // reports only that the section was queued, not how the HTTP write turned out.
            this.baseHttpManager.AddWriteSection(new HttpSection("@" + this.parameterInfo.Name) { Value = val });
            return true;
        }
    }
}
