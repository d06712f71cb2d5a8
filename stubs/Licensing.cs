// Stand-in for Infralution.Licensing, a licensing library that is not served here. It refuses every
// key: no licence is ever found or entered, and its evaluation has always run out. It makes and
// decodes no key.
namespace Infralution.Licensing
{
    public enum EvaluationDialogResult { Continue, Install, Exit }

    public class EncryptedLicense
    {
        public string ProductInfo { get; set; }
    }

    public class EncryptedLicenseProvider
    {
        /// <summary>Always null: no licence is valid.</summary>
        public EncryptedLicense GetLicense(string licenseParameters, string licenseFile)
        {
            return null;
        }
    }

    public class LicenseDialog
    {
        public void Activate()
        {
        }

        /// <summary>Always null, as when no key is entered.</summary>
        public EncryptedLicense ShowDialog(string licenseFile, object owner)
        {
            return null;
        }
    }

    public class EvaluationMonitor
    {
        /// <summary>The trial has always run out.</summary>
        public int DaysInUse
        {
            get { return int.MaxValue; }
        }
    }

    public class EvaluationDialog
    {
        public EvaluationDialog()
        {
            EvaluationMonitor = new EvaluationMonitor();
        }

        public EvaluationDialog(string productName, string password) : this()
        {
        }

        public int TrialDays { get; set; }
        public EvaluationMonitor EvaluationMonitor { get; private set; }

        public void Activate()
        {
        }

        public EvaluationDialogResult ShowDialog()
        {
            return EvaluationDialogResult.Exit;
        }
    }
}
