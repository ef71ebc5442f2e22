/*
 * Declares the contract a temperature sensor implementation exposes. It covers configuration from
 * a raw byte buffer, conversion of raw 16-bit frames plus a Ta value into 16-bit temperature data,
 * and getters and setters for mode, frame stack, frame cache, filter modes and epsilon. It also
 * declares a callback type for new readings.
 */
using System;

namespace TicketClient.Temperature{
    public interface ISensor
    {
        bool InitConfig(byte[] buffer);

        void SetEpsilon(int value);

        /// <summary>
        /// 输入16位的原始数据，输出16位的温度数据，放在一个ushort类型的数组中
        /// </summary>
        ushort[] ReadData(ushort[] buffer, ushort Ta);

        void setMode(int mode);

        int getMode();

        float getTemp();

        int getImage(uint[] data);

        void setFrameStack(int num);

        int getFrameStack();

        void setFrameCache(int num);

        int getFrameCache();

        int getModuleID();

        int getSensorID();

        int getSensorType();

        String getModuleVersion();

        void setBlurOnePointMode(int num);

        int getBlurOnePointMode();

        String getSdkVersion();

        int getEpsilon();

        int getFilterMode();
        int getTimeFilterMode();

        void setFilterMode(int num);
        void setTimeFilterMode(int num);

    }

    /// <summary>
    /// Callback signature for passing a single new temperature reading to subscribers as a float.
    /// </summary>
    public delegate void TemperatureUpdated(float value);
}
