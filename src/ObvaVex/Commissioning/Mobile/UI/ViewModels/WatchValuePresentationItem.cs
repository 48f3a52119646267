/*
 * A watched-value presentation item that converts the given date to UTC before passing it, with
 * the value, data kind and units, to the base class.
 */
using Pribero.Compiler.DataModel;
using ObvaVex.Commissioning.Mobile.Services.Contracts;
using ObvaVex.Targeting;
using System;

namespace ObvaVex.Commissioning.Mobile.UI.ViewModels
{
    public class WatchValuePresentationItem : BaseDataPresentationItem
    {
        public WatchValuePresentationItem(DateTime date, ValueUnion? value, DataKind dataKind, UnitOfMeasure uom, ISAI_VarUoMT? isai_uom) : base(date.ToUniversalTime(), value, dataKind, uom, isai_uom)
        {
        }
    }
}
