/*
 * Thirteen window type names, each holding its default ordinal value.
 */
namespace JalnoNia
{
    public enum WindowType
    {
        S_1,
        S_2,
        S_3,
        S_4,
        S_9,
        T_2,
        T_22,
        T_222,
        T_3,
        T_33,
        T_333,
        T_3333,
        T_33333
    };
}
