/*
 * Integer error codes: 0 for OK, and 300 and 301 for the two listed failures.
 */
namespace ObvaVex.Commissioning.WebServices {
  public enum AtviseErrors{
    OK = 0,
    UnknownMethod = 300,
    AddressNotFound = 301,
  }
}
