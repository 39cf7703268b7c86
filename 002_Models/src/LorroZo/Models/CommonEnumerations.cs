/*
 * Plain enumerations shared by the models, each member using C#'s default numbering from zero.
 */
namespace LorroZo.Models
{
    public enum eHeadingsSource
    {
        /// <summary>
        /// As the first member, None is the default of an unset field.
        /// </summary>
        None,
        Heading,
        Altitude,
        LogFile
    }

    public enum eForwardAft
    {
        Forward,
        Aft
    }

    public enum ePortStarboard
    {
        Port,
        Starboard
    }

    public enum eWaterType
    {
        Salt,
        Fresh
    }

    public enum eGPSOriginType
    {
        /// <summary>
        /// Undefined, being zero, is what an uninitialized value of this type holds.
        /// </summary>
        Undefined,
        LorroZo,
        Lowrance,
        Humminbird,
        Garmin,
        GPX
    }
}
