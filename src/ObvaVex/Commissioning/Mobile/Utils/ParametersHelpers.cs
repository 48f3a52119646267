/*
 * Checks text typed for a parameter. Null is rejected, and so is an empty string unless the data
 * kind is FixStr. The text is then parsed with DataTypeConverter and checked against Min, Max and
 * the watch capacity. The method returns true only when no error message results.
 */
using ObvaVex.Commissioning.BusinessModels;
using ObvaVex.Commissioning.Mobile.Resources;
using ObvaVex.Targeting;
using ObvaVex.Components;

namespace ObvaVex.Commissioning.Mobile.Utils
{
    public static class ParametersHelpers
    {
        public static bool IsValidValueForVariable( Parameter parameter, string parameterValue, bool conversionZoneUomApplied, out string validationError )
        {
            if( parameterValue == null || ( !parameter.DataKind.MatchWith( DataKind.FixStr ) && string.IsNullOrEmpty( parameterValue ) ) )
            {
                validationError = ApplicaStrings.EmptyValueIsInvalid;
                return false;
            }

            string errorMessage = null;
            var convError = DataTypeConverter.TryParseValue( parameterValue, parameter.DataKind, out var converedValue );
            if( !string.IsNullOrWhiteSpace( convError ) )
            {
                errorMessage = ApplicaStrings.InsertedValueIsNotValid;
            }

            // The range check runs even after a failed parse, but the parse message takes
            // precedence in validationError.
            var rangeError = DataTypeConverter.ValidateValue( converedValue, parameter.DataKind, parameter.Min?.Value, parameter.Max?.Value, parameter.Watch.Capacity );

            validationError = !string.IsNullOrWhiteSpace( errorMessage ) ? errorMessage : rangeError;
            return string.IsNullOrWhiteSpace( validationError );
        }

    }
}
