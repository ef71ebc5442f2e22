/*
 * Holds a temperature sensor's model number and whether it supports distance.
 */
namespace TicketClient.Temperature
{
    /// <summary>
    /// 温感模组的型号（3121/3122/3123/3142/3221）与是否带测距；决定一帧数据的长度
    /// </summary>
    public class Sensor
    {
        public int type;
        public bool supportDistance;
    }
}
