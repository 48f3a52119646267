namespace ObvaVex.Commissioning.WebServices.Atvise.DataModels.Request
{
    /// <summary>
    /// Enumeration with the possible parameter infos that can be requested on third party requests, documented on:
    /// - https://documentation.atvise.com/atstudio150/447.Web_Interface#Read_Parameter_Info
    /// </summary>
    public static class ParameterInfoRequested
    {
        public const string ACRONYM = "acronym";
        public const string DATA_KIND = "dataType";
        public const string UOM_SYMBOL = "uomSymbol";
        public const string DESCRITPION = "descr";
        public const string MIN = "min";
        public const string MAX = "max";
        public const string IS_DIRTY = "isDirty";
        public const string VALUE = "value";
        public const string DEFUALT_VALUE = "defValue";
        public const string IS_READ_ONLY = "isReadOnly";
        public const string IS_VISIBLE = "isVisible";
    }
}
