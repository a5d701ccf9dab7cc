using System.Windows.Resources;


namespace AppMarket
{
    public enum Mode { DAY, NIGHT }
}
