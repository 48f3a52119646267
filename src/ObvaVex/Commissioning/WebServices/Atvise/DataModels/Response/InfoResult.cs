/*
 * Server information reply whose constructor fills all eight properties with fixed defaults. These
 * are basic certification, no login method, no security or long-poll support, a maxtimeout of
 * 5000, a fixed vendor string, and hex exponent and modulus strings.
 */
using ObvaVex.Commissioning.WebServices.Atvise.DataAccessLayer.Converters;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace ObvaVex.Commissioning.WebServices.Atvise.DataModels.Response {
  public class InfoResult {
    public InfoResult() {
      certificationlevel = CertificationLevel.basic;
      vendorinfo = "PRIBERO Industries S.p.A.";
      loginmethod = LoginMethod.none;
      securitysupport = false;
      encryptionexponent = "010001";
      encryptionmodulus = ATVISE_LICENSE_MODULUS;
      longpollsupport = false;
      maxtimeout = 5000;
    }

    /// <summary>
    /// StringEnumConverter writes the enum member name instead of its number, for both enum
    /// properties.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public LoginMethod loginmethod { get; set; }

    public string encryptionmodulus { get; set; }
    public string encryptionexponent { get; set; }

    [JsonConverter(typeof(StringEnumConverter))]
    public CertificationLevel certificationlevel { get; set; }

    public bool longpollsupport { get; set; }

    public int maxtimeout { get; set; }

    public string vendorinfo { get; set; }
    public bool securitysupport { get; set; }

    /// <summary>
    /// Long hex text that the constructor copies into encryptionmodulus and that is sent as is.
    /// </summary>
    private const string ATVISE_LICENSE_MODULUS = "E5DFF083AE5027087276E33F1CBB534E6FCBAB83A9432CFB963B5F3D5D5A869D82C596841AE1C95E15DF4FF321960A39B71177C2910F660157A07C14DB284B9D9B1D8EB77705F67697A31C63B771FC4A062272A4F4AE6FA2C64A9672D5A486391C07BA73BBFE81F2150D01AEB096CF2526CA4B5CADEFC92CFE0215F9497232BE";
  }
}
