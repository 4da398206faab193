namespace Jalsano.Framework
{
    public enum FormType
    {
        Form24 = 1,
        Form26 = 2,
        Form27 = 3,
        Form27E = 4,
        Form24G = 5,
        IT = 6
    }

    /// <summary>
    /// Quarters of the financial year; Q1..Q4 are the same values as Quarter1..Quarter4.
    /// </summary>
    public enum Quarter
    {
        Quarter1 = 1,
        Quarter2 = 2,
        Quarter3 = 3,
        Quarter4 = 4,
        Q1 = 1,
        Q2 = 2,
        Q3 = 3,
        Q4 = 4
    }
}
