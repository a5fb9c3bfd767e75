namespace WinTestBinding
{
    /// <summary>
    /// A person as a grid shows it: surname and first name, both plain text.
    /// </summary>
    public class Personne
    {
        private string m_Nom;
        private string m_Prenom;

        public Personne()
        {
        }
        public Personne(string Nom, string Prenom)
        {
            m_Nom = Nom;
            m_Prenom = Prenom;
        }
        public string Nom
        {
            get
            {
                return m_Nom;
            }
            set
            {
                m_Nom = value;
            }
        }
        public string Prenom
        {
            get
            {
                return m_Prenom;
            }
            set
            {
                m_Prenom = value;
            }
        }
    }
}
