/*
 * Derives Fahrenheit from the stored Celsius value each time it is read.
 */
using System;

namespace CALDAREN.Shared
{
    public class WeatherForecast
    {
        public DateTime Date { get; set; }

        public int TemperatureC { get; set; }

        public string Summary { get; set; }

        public int TemperatureF
        {
            get
            {
                // Dividing by 0.5556 multiplies by about 9/5, then the cast truncates toward zero:
                // 20°C gives 35.99, which becomes 35, so the result is 67.
                return 32 + (int)(TemperatureC / 0.5556);
            }
        }
    }
}
