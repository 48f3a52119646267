using ObvaVex.Commissioning.BusinessModels;
using ObvaVex.Targeting;
using System.ComponentModel;
using System.Xml.Serialization;

namespace ObvaVex.Commissioning.DataModels
{
    /// <summary>Stores a profile: the parameters a kind of user works with</summary>
    [XmlRoot("Profile")] public class ProfileData : SecuredData<ProfileData>
    {
        /// <summary>Profile name</summary>
        [XmlAttribute][DefaultValue(null)] public string Name;
        /// <summary>Profile type</summary>
        [XmlAttribute][DefaultValue(ProfileType.Default)] public ProfileType Type;
        /// <summary>Name of the parameter that holds the profile password</summary>
        [XmlAttribute][DefaultValue(null)] public string Password;
        /// <summary>Hash of the password that protects the cloned configurations</summary>
        [XmlAttribute][DefaultValue(null)] public string CloningPassword;
        /// <summary>Application information on the project used for the profile</summary>
        [XmlElement][DefaultValue(null)] public ApplicationInfo Info;

        /// <summary>Stores the list of profile parameters</summary>
        [XmlArray][XmlArrayItem("Parameter")] public ParameterData[] Parameters = new ParameterData[0];

        /// <summary>Constructor for serialization purposes only</summary>
        public ProfileData() { }
        /// <summary>Creates a new ProfileData object</summary>
        /// <param name="name">Profile name.</param>
        public ProfileData(string name)
        {
            Name = name;
        }
    }
}
