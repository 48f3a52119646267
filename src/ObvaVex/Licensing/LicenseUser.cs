namespace ObvaVex.Licensing
{
    /// <summary>
    /// The user named in a license request
    /// </summary>
    public class LicenseUser
    {
        public LicenseUser(string name, string surname)
        {
            Name = name;
            Surname = surname;
        }

        public string Name { get; }

        public string Surname { get; }

        public string Company { get; set; }

        public string Email { get; set; }
    }
}
