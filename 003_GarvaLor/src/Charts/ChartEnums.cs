/*
 * Declares five enumerations with explicit values from zero: two-value hit, line and ruler-axis
 * choices, a five-value ruler kind and a three-value snap unit.
 */
namespace Charts
{
    enum HitFlag
    {
        kClient = 0,
        kChart = 1
    }

    public enum LineType
    {
        kHorz = 0,
        kTilting = 1
    }

    enum RulerDir
    {
        kXAxis = 0,
        kYAxis = 1
    }

    enum RulerType
    {
        kKey = 0,
        kMainWithText = 1,
        kMain = 2,
        kSub = 3,
        kTextOnly = 4
    }

    enum SnapTo
    {
        kMin = 0,
        kDay = 1,
        kMonth = 2
    }
}
