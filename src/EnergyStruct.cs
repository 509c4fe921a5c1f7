/// <summary>
/// An energy amount: num energies and unlimitTime seconds of unlimited energy.
/// </summary>
public struct EnergyStruct
{
    public readonly int num;
    public readonly int unlimitTime;

    public EnergyStruct(int num, int unlimitTime)
    {
        this.num = num;
        this.unlimitTime = unlimitTime;
    }
}
