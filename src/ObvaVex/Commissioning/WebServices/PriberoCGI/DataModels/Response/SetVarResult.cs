/*
 * Builds one setvar CSV row from a Parameter after the write attempt, with the same columns as a
 * getvar row plus a status.
 */
using ObvaVex.Commissioning.BusinessModels;
using ObvaVex.Commissioning.WebServices.PriberoCGI.Services;

namespace ObvaVex.Commissioning.WebServices.PriberoCGI.DataModels.Response
{
    public class SetVarResult
    {
        #region Properties

        public string name { get; set; }
        public int id { get; set; }
        public string desc { get; set; }
        public string type { get; set; }
        public string access { get; set; }
        public string val { get; set; }
        public string status { get; set; }

        #endregion Properties

        public SetVarResult(Parameter parameter)
        {
            this.name = parameter.Name;
            this.id = PriberoCGIUtilities.GetParameterGeneratedId(parameter);
            this.desc = parameter.Description;
            this.type = parameter.DataType;
            this.access = parameter.ReadOnly ? "R" : "RW";
            this.val = parameter.Value.ToString();
            // Status starts as ReadOnly or OK from the parameter alone; SetVarService replaces it
            // with Error after a rolled-back write, and val then shows the restored value.
            this.status = parameter.ReadOnly ? "ReadOnly" : "OK";
        }
    }
}
