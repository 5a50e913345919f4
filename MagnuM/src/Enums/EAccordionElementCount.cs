/*
 * Accordion element counts from one to six, each member equal to its count.
 */
namespace MagnuM.Enums
{
    public enum EAccordionElementCount
    {
        One = 1,
        Two = 2,
        Three = 3,
        Four = 4,
        Five = 5,
        Six = 6,
    }
}
