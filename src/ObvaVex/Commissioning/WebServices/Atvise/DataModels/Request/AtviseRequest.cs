/*
 * Empty base class that AtviseRequestLoader requires its request type to derive from.
 */
namespace ObvaVex.Commissioning.WebServices.Atvise.DataModels.Request {
  public abstract class AtviseRequest {
  }
}
