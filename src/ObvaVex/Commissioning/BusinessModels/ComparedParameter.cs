/*
 * Pairs two configuration parameters, A and B, into one row whose base is built from whichever of
 * them is not null. The constructor classifies the pair once as matching, differing or present on
 * one side only. Edits to ValueA or ValueB go to the wrapped parameter. The wrapped parameter's
 * Value error is then copied onto this row under the side's own property name.
 */
using ObvaVex.Commissioning.DataModels;
using ObvaVex.Commissioning.Resources;
using ObvaVex.Components.Entities;

namespace ObvaVex.Commissioning.BusinessModels
{
    public class ComparedParameter : ConfigurationParameter
    {

        #region PROPERTIES

        public ConfigurationParameter ParameterA { get; private set; }

        public ConfigurationParameter ParameterB { get; private set; }

        public string ValueA
        {
            get => ParameterA?.Value;
            set
            {
                // A write to a side that is null is dropped without any error being recorded.
                if (ParameterA != null)
                {
                    ParameterA.Value = value;
                    // The error is read back right after assignment, so a bad entry typed into
                    // side A shows under ValueA rather than under the inherited Value.
                    SetPropertyError(nameof(ValueA), ParameterA.GetPropertyError(nameof(Value)));
                }
            }
        }

        public string ValueB
        {
            get => ParameterB?.Value;
            set
            {
                if (ParameterB != null)
                {
                    ParameterB.Value = value;
                    SetPropertyError(nameof(ValueB), ParameterB.GetPropertyError(nameof(Value)));
                }
            }
        }

        public bool IsReadOnlyA { get; private set; }

        public bool IsReadOnlyB { get; private set; }

        public ParameterCompareStatus Status { get; private set; }

        #endregion

        #region CONSTRUCTORS

        /// <summary>
        /// The base takes parA and falls back to parB. Status compares the two string values as
        /// they are at construction, and later edits do not recompute it. Two null parameters count
        /// as Match.
        /// </summary>
        public ComparedParameter(ConfigurationParameter parA, ConfigurationParameter parB) : base(parA ?? parB)
        {
            this.ParameterA = parA;
            this.ParameterB = parB;
            if (parA == null && parB == null)
                this.Status = ParameterCompareStatus.Match;
            else if(parA == null)
                this.Status = ParameterCompareStatus.OnlyB;
            else if(parB == null)
                this.Status = ParameterCompareStatus.OnlyA;
            else if(parA.Value == parB.Value)
                this.Status = ParameterCompareStatus.Match;
            else
                this.Status = ParameterCompareStatus.Unmatch;
        }

        /// <summary>
        /// Chains to the two-argument constructor, so Status is set before the read-only flags. A
        /// call with only two arguments resolves to that constructor, leaving both flags false.
        /// </summary>
        public ComparedParameter(ConfigurationParameter parA, ConfigurationParameter parB, bool isReadOnlyA = false, bool isReadOnlyB = false) : this(parA, parB)
        {
            IsReadOnlyA = isReadOnlyA;
            IsReadOnlyB = isReadOnlyB;
        }

        #endregion
    }

}
