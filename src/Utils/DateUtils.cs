/*
 * Converts between wall-clock DateTime values and second or millisecond counts measured from
 * 1970-01-01 08:00, and looks up rows in LitJson tables by column position or property name. It
 * also samples quadratic curve points, tests two UI rectangles for overlap and truncates floats to
 * a given number of decimals. Every method is static and keeps no state, so calls may come in any
 * order. The date methods all share the same 08:00 start, so a value produced by one converts back
 * through its counterpart.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using LitJson;
using System.Collections.Specialized;

namespace Utils
{
    /// <summary>
    /// 日期工具类
    /// </summary>
    public class DateUtils
    {
        #region 获取指定时间对应的本地时间时间戳

        /// <summary>
        /// 获取指定时间对应的本地时间，时间戳以秒为单位
        /// </summary>
        /// <param name="timeStamp">时间戳</param>
        /// <returns>将时间戳还原的时间</returns>
        public static DateTime GetDateTimeByTimeStamp(double timeStamp)
        {
            // The start has unspecified kind, which ConvertTime treats as local, so it keeps its
            // 08:00 wall-clock value; for example, 3600 gives 1970-01-01 09:00.
            DateTime dtStart = TimeZoneInfo.ConvertTime(new System.DateTime(1970, 1, 1, 8, 0, 0), TimeZoneInfo.Local);
            DateTime dtResult = dtStart.AddSeconds(timeStamp);

            return dtResult;
        }

        /// <summary>
        /// 获取指定时间对应的本地时间，时间戳以秒为单位
        /// </summary>
        /// <param name="timeStamp">时间戳</param>
        /// <returns>将时间戳还原的时间</returns>
        public static DateTime GetDateTimeByTimeStamp(long timeStamp)
        {
            DateTime dtStart = TimeZoneInfo.ConvertTime(new System.DateTime(1970, 1, 1, 8, 0, 0), TimeZoneInfo.Local);
            DateTime dtResult = dtStart.AddSeconds(timeStamp);

            return dtResult;
        }

        /// <summary>
        /// 通过毫秒级的时间戳获取对应的时间
        /// </summary>
        public static DateTime GetDateTimeByMillisecondsTimeStamp(long timeStamp)
        {
            DateTime dtStart = TimeZoneInfo.ConvertTime(new System.DateTime(1970, 1, 1, 8, 0, 0), TimeZoneInfo.Local);
            // Same start as the second-based overloads, so 1500 gives 08:00:01.500.
            DateTime dtResult = dtStart.AddMilliseconds(timeStamp);

            return dtResult;
        }

        #endregion

        #region 获取时间戳

        /// <summary>
        /// 获取时间戳，级别是秒
        /// </summary>
        /// <param name="time">指定时间</param>
        /// <returns>时间戳</returns>
        public static long GetTimeStampByDateTime(DateTime time)
        {
            DateTime dt = new DateTime(1970, 1, 1, 8, 0, 0);
            // Convert.ToInt64 rounds to the nearest whole second, with ties going to the even
            // value, so 09:00:00.6 gives 3601 rather than 3600; a time before the start gives a
            // negative count.
            long currentTime = Convert.ToInt64((time - dt).TotalSeconds);

            return currentTime;
        }

        /// <summary>
        /// 获取时间戳，级别是毫秒
        /// </summary>
        /// <param name="time">指定时间</param>
        /// <returns>时间戳</returns>
        public static long GetMillisecondsTimeStampByDateTime(DateTime time)
        {
            DateTime dt = new DateTime(1970, 1, 1, 8, 0, 0);
            long currentTime = Convert.ToInt64((time - dt).TotalMilliseconds);

            return currentTime;
        }

        /// <summary>
        /// 获取当前的时间戳，级别是秒
        /// </summary>
        /// <returns>(long)当前时间的时间戳</returns>
        public static long GetCurTimeStamp()
        {
            // DateTime.Now is local wall-clock time, compared with the 08:00 start without any
            // zone adjustment.
            DateTime now = DateTime.Now;
            DateTime dt = new DateTime(1970, 1, 1, 8, 0, 0);
            long currentTime = Convert.ToInt64((now - dt).TotalSeconds);

            return currentTime;
        }

        /// <summary>
        /// 获取当前的时间戳，级别是毫秒
        /// </summary>
        /// <returns>(double)当前时间的时间戳</returns>
        public static double GetCurMillioneStamp()
        {
            DateTime now = DateTime.Now;
            DateTime dt = new DateTime(1970, 1, 1, 8, 0, 0);
            // The value is rounded to a whole long before it is stored in a double, so the result
            // never has a fractional part.
            double currentMillione = Convert.ToInt64((now - dt).TotalMilliseconds);

            return currentMillione;
        }

        #endregion
    }

    /// <summary>
    /// Json工具类
    /// </summary>
    public class JsonUtils : MonoBehaviour
    {
        #region 通过JSON文件的路径，获取JsonData

        /// <summary>
        /// 读取json文本
        /// </summary>
        public static JsonData GetJsonDataFromPath(string path)
        {
            // Reads the whole file synchronously; a missing file or malformed JSON throws instead
            // of returning null.
            return JsonMapper.ToObject(File.ReadAllText(path));
        }
        #endregion

        #region 通过Dictionary将数据存入JsonData
        /// <summary>
        /// 将数据从字典数据中存入JSON中
        /// </summary>
        /// <typeparam name="TKey">字典数据中Key的类型</typeparam>
        /// <typeparam name="TValue">字典数据中Value的类型</typeparam>
        /// <param name="dict">字典数据</param>
        public static JsonData GetJsonDataByDictionary<TKey, TValue>(Dictionary<TKey, TValue> dict)
        {
            JsonData jsonTable = new JsonData();

            foreach (KeyValuePair<TKey, TValue> kp in dict)
            {
                // Both key and value are stored through ToString, so an int value 5 becomes the
                // string "5"; keys whose strings match overwrite earlier entries, and a null value
                // throws.
                jsonTable[kp.Key.ToString()] = kp.Value.ToString();
            }

            return jsonTable;
        }
        #endregion

        #region 通过列的键值获取对应的Json数据
        /// <summary>
        /// 通过列的键值获取对应的Json数据
        /// </summary>
        public static JsonData MatchJsonDataByCol(JsonData self, string value, int columnIndex = 0, bool isMultiple = true)
        {
            // A null or empty table yields null in both modes, the same result as finding no
            // match.
            if (self == null || self.Count <= 0)
            {
                return null;
            }

            if (isMultiple)
            {
                // Matches are gathered into a new JsonData array that holds references to the
                // original rows; the flag decides whether it is returned or whether the method
                // falls through to null.
                JsonData tempData = new JsonData();
                bool isHaveData = false;
                for (int i = 0, length = self.Count; i < length; i++)
                {
                    // Each row is indexed by position, so every row must have at least columnIndex
                    // + 1 entries; cells are compared as strings, so a number 3 matches "3".
                    if (self[i][columnIndex].ToString() == value)
                    {
                        tempData.Add(self[i]);
                        isHaveData = true;
                    }
                }

                if (isHaveData)
                {
                    return tempData;
                }
            }
            else
            {
                // Single mode returns the first matching row in table order and ignores later
                // duplicates.
                for (int i = 0, length = self.Count; i < length; i++)
                {
                    if (self[i][columnIndex].ToString() == value)
                    {
                        return self[i];
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// 通过列的键值获取对应的Json数据
        /// </summary>
        public static JsonData MatchJsonDataByKey(JsonData self, string value, string key, bool isMultiple = true)
        {
            if (self == null || self.Count <= 0)
            {
                Debug.Log("传入的表是空的");
                return null;
            }

            if (isMultiple)
            {
                JsonData tempData = new JsonData();
                bool isHaveData = false;
                for (int i = 0, length = self.Count; i < length; i++)
                {
                    // Works like the column version but reads the property named key from each
                    // row, so every row must be an object that has that key.
                    if (self[i][key].ToString() == value)
                    {

                        tempData.Add(self[i]);
                        isHaveData = true;
                    }
                }

                if (isHaveData)
                {
                    return tempData;
                }
            }
            else
            {
                for (int i = 0, length = self.Count; i < length; i++)
                {
                    if (self[i][key].ToString() == value)
                    {
                        return self[i];
                    }
                }
            }
            return null;
        }

        #endregion

        /// <summary>
        /// 获取使用索引号，从指定的字典中取出对应的键
        /// </summary>
        public static object GetKeyFromIndex(OrderedDictionary od, int index)
        {
            // Starts at -1 and increments before comparing, so index 0 returns the first key in
            // insertion order; a negative or too-large index walks every key and returns null.
            int num = -1;
            foreach (object obj in od.Keys)
            {
                if (++num == index)
                {
                    return obj;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// 数学工具类
    /// </summary>
    public class MathUtils
    {
        #region

        /// <summary>
        /// 获取贝塞尔数据组
        /// </summary>
        /// <param name="startPoint">第一个点</param>
        /// <param name="controlPoint">控制点</param>
        /// <param name="endPoint">最后一个点</param>
        /// <param name="segmentNum">分段数量</param>
        public static Vector3[] GetBeizerList(Vector3 startPoint, Vector3 controlPoint, Vector3 endPoint, int segmentNum)
        {
            // Samples t = 1/n, 2/n, …, 1, so the start point itself is not included and the last
            // element always equals endPoint; for example, 4 segments give t = 0.25, 0.5, 0.75 and
            // 1, and 0 segments give an empty array.
            Vector3[] path = new Vector3[segmentNum];
            for (int i = 1; i <= segmentNum; i++)
            {
                Vector3 point = CalculateQuadraticBezierPoint(i / (float)segmentNum, startPoint, controlPoint, endPoint);
                path[i - 1] = point;
            }
            return path;
        }

        /// <summary>
        /// 计算贝赛尔曲线坐标点
        /// </summary>
        /// <param name="t">(当前帧数/总帧数)*1</param>
        /// <param name="p0">第一个点坐标</param>
        /// <param name="p1">控制点</param>
        /// <param name="p2">第二个点坐标</param>
        private static Vector3 CalculateQuadraticBezierPoint(float t, Vector3 p0, Vector3 p1, Vector3 p2)
        {
            float u = 1 - t;
            float tt = t * t;
            // Quadratic Bernstein form (1-t)²p0 + 2(1-t)t·p1 + t²p2; at t = 0.5 this is 0.25·p0 +
            // 0.5·p1 + 0.25·p2.
            return u * u * p0 + 2 * u * t * p1 + tt * p2;
        }

        #endregion


        /// <summary>
        /// 判断两个矩形是否发生了相交，2D
        /// </summary>
        public static bool IsIntersect(RectTransform rect1, RectTransform rect2)//判断两个矩形是否发生了相交
        {
            bool m = false;
            // Treats sizeDelta as each rectangle's full size and anchoredPosition as its centre,
            // then compares centre distance with the sum of half-sizes on each axis.
            float w1 = rect1.sizeDelta.x * 0.5f;
            float w2 = rect2.sizeDelta.x * 0.5f;
            float h1 = rect1.sizeDelta.y * 0.5f;
            float h2 = rect2.sizeDelta.y * 0.5f;
            float d1 = Math.Abs(rect2.anchoredPosition.x - rect1.anchoredPosition.x);//水平距离
            float d2 = Math.Abs(rect2.anchoredPosition.y - rect1.anchoredPosition.y);//垂直距离
            // The comparisons are strict, so rectangles whose edges only touch do not count; for
            // widths 100 and 60 the limit is 80, so centres 79 apart overlap horizontally and 80
            // apart do not.
            if (d1 < (w1 + w2) && d2 < (h1 + h2))
                m = true;
            else
                m = false;
            return m;
        }

        /// <summary>
        /// 为需要保留的小数前，类似12.34567873514545
        /// </summary>
        /// <param name="num">需要转换的数据</param>
        /// <param name="count">保留小数点后的位数</param>
        /// <returns>返回结果</returns>
        public static float ConvertPointNum(float num, int count)
        {
            double time = 1.0f;

            // Builds 0.1 raised to count by repeated multiplication, so count 0 leaves it at 1.
            for (int i = 0; i < count; i++)
            {
                time *= 0.1;
            }


            // The int cast truncates toward zero instead of rounding: 12.34567 with count 2 gives
            // 1234.567, then 1234, then about 12.34, and -1.239 gives -1.23. Float precision means
            // the result may not be exactly the decimal value.
            return (int)(num * Math.Pow(10, count)) * ((float)time);
        }
    }
}
