using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.Client;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Логгер для замеров статистики о времени ожидания получения ответов на команды
/// </summary>
public class NetworkDelayStatisticsLogger : MonoBehaviour
{
    private const bool Enabled = false;
    private const float SavingInterval = 60.0f;   //через какое время будет сохраняться статистика
    private const float SendingInterval = 3600.0f;  //через какое время будет высылаться отчет на сервер

    private static float _prevSavingTime;     //когда произошло прошлое сохранения сташистики
    private static float _prevSendingTime;    //когда произошло прошлое высылание на сервер

    private static bool _enabled = false;
    private static bool _onLoginSubscribed;

    /// <summary> Словарь на каждый ip (получается из адреса, по которому был успешно установлен коннект) содержит словарь статистики по каждой команде </summary>
    private static Dictionary<string, Dictionary<long, CommandStatistics>> StatisticsByCommandByIP;
    private static long _statisticsAverageServerTime;    //среднее время на сервере в момент вычисления latency

    private class CommandStatistics
    {
        public double AverageWaiting;
        public long Count;
    }


    /// <summary> Отлавливаем ответ на команду логина </summary>
    public static void OnLoginCommandResponseReceived(CommandData data)
    {
        if (!Enabled)
            return;

        #if UNITY_WEBPLAYER || UNITY_WEBGL
        return;
        #endif

        if (!_enabled)
            return;
        
        OnCommandReceived(data);
    }


    public static void OnLoginSceneLoaded()
    {
    }


    public static void Update()
    {
        if (!Enabled)
            return;

        #if UNITY_WEBPLAYER || UNITY_WEBGL
        return;
        #endif

        if (!_enabled)
            return;

        if (Time.time - _prevSavingTime > SavingInterval)
        {
            SaveToPlayerPrefs();
            _prevSavingTime = Time.time;
        }

        if (Time.time - _prevSendingTime > SendingInterval)
        {
            LoadSendAndClearData();
            _prevSendingTime = Time.time;
        }
    }


    //вызывается при разлогине
    public static void OnLogout()
    {
        if (!Enabled)
            return;

        #if UNITY_WEBPLAYER || UNITY_WEBGL
        return;
        #endif
        
        if (!_enabled)
            return;

        SaveToPlayerPrefs();
    }


    //очистка данных статистики и установка нового стат. среднего времени на сервере
    private static void ClearData()
    {
        if (StatisticsByCommandByIP != null)
            StatisticsByCommandByIP.Clear();

        _statisticsAverageServerTime = AppGlobalVariables.ServerTick;
    }


    //Вызывается раз в час с целью отправить на сервер собранную статистику
    //Если в плэйер префсах что-то осталось со предыдущего сеанса, то сначала загружаем оттуда, подсчитывая общую статистику
    //После чего стираем данные из плэйер префсов и отправляем статистику, подсчитанную за сессию
    private static void LoadSendAndClearData()
    {
        StatisticsByCommandByIP = new Dictionary<string, Dictionary<long, CommandStatistics>>();

        if (PlayerPrefs.HasKey("StatisticsAverageServerTime") && PlayerPrefs.HasKey("CommandsWaitingStatistics"))
        {
            _statisticsAverageServerTime = (long) PlayerPrefs.GetFloat("StatisticsAverageServerTime");

            string statisticsDataText = PlayerPrefs.GetString("CommandsWaitingStatistics");
            string[] byIP = statisticsDataText.Split(new[] {';'}, StringSplitOptions.RemoveEmptyEntries);
            foreach (string str in byIP)
            {
                string[] splitted = str.Split(':');
                if (splitted.Length != 2)
                {
                    Debug.Log("statisticsDataText error, value = " + statisticsDataText);
                    return;
                }

                string ip = splitted[0];
                string[] splitted2 = splitted[1].Split(',');
                foreach (string str2 in splitted2)
                {
                    string[] splitted3 = str2.Split('|');
                    AddLog(ip, long.Parse(splitted3[0]), long.Parse(splitted3[1])*0.001f, int.Parse(splitted3[2]));
                }
            }

            PlayerPrefs.DeleteKey("StatisticsAverageServerTime");
            PlayerPrefs.DeleteKey("CommandsWaitingStatistics");

            SendData();
        }

        ClearData();
    }


    private static void SendData()
    {
        CommandData cmd = new CommandData();

        if (!String.IsNullOrEmpty(AppGlobalVariables.CurrentLogin))
            cmd.SetString("Login", AppGlobalVariables.CurrentLogin);
        else
            cmd.SetString("Login", "not set");

        cmd.SetLong("servt", _statisticsAverageServerTime);

        CommandData data = new CommandData();

        foreach (string currIP in StatisticsByCommandByIP.Keys)
        {
            CommandData currCmdData = new CommandData();    //каждый датакомманд для 1 IP будет являться кусочком словаря с подсловарями
            //для каждой команды будет считана средняя статистика ожидания, полученная из общей статистики пакетов в PlayerPrefs'e и в текущей сессии

            foreach (long cmdId in StatisticsByCommandByIP[currIP].Keys)
            {
                CommandData currCommandData = new CommandData();
                currCommandData.SetLong("count", StatisticsByCommandByIP[currIP][cmdId].Count);
                //мы переводим время из секунд в милисекунды, т.к. командадата не данные типы float и double
                currCommandData.SetLong("time", (long)(StatisticsByCommandByIP[currIP][cmdId].AverageWaiting * 1000.0));
                currCmdData.SetCommandData(cmdId.ToString(), currCommandData);
            }

            data.SetCommandData(currIP, currCmdData);
        }

        cmd.SetCommandData("IP", data);

        ProblemLoggerController.SendToDevelopers("Commands waiting time report", cmd.ToJson());

        _prevSendingTime = Time.time;
    }


    //сохраняет текущую статистику в плэйер префс, перезаписывая прежние значения
    private static void SaveToPlayerPrefs()
    {
        if (null == StatisticsByCommandByIP)
            return;

        PlayerPrefs.SetFloat("StatisticsAverageServerTime", _statisticsAverageServerTime);

        StringBuilder builder = new StringBuilder();
        bool first1 = true;
        foreach (string currIP in StatisticsByCommandByIP.Keys)
        {
            if (first1)
            {
                first1 = false;
            }
            else
                builder.Append(";");

            builder.Append(currIP + ":");

            bool first2 = true;
            foreach (long cmdId in StatisticsByCommandByIP[currIP].Keys)
            {
                if (first2)
                {
                    first2 = false;
                }
                else
                    builder.Append(",");

                builder.AppendFormat("{0}|{1}|{2}", cmdId, (long) (StatisticsByCommandByIP[currIP][cmdId].AverageWaiting * 1000.0), StatisticsByCommandByIP[currIP][cmdId].Count);
            }
        }

        PlayerPrefs.SetString("CommandsWaitingStatistics", builder.ToString());
        _prevSavingTime = Time.time;
    }


    //ответ пришел, нужно отметить статистику времени ожидания
    private static void OnCommandReceived(CommandData data)
    {
        long serverCommandId = (int) data.GetServerCommand();
        string messageId = data.GetString("messageId");
        CommandContainer commandWaiting = NetworkClient.Instance.GetCommandWaitingResponse(messageId);

        if (commandWaiting == null)
            return;

        DateTime sentTime = commandWaiting.SentTime;
        double waitingTime = (DateTime.Now - sentTime).TotalMilliseconds*0.001f;   //время ожидания в секундах

        string currIP = AppGlobalVariables.ResolvedIp.ToString();
        AddLog(currIP, serverCommandId, waitingTime, 1);
    }


    private static void AddLog(string currIP, long cmd, double waitingTime, int count)
    {
        if (StatisticsByCommandByIP == null)
            StatisticsByCommandByIP = new Dictionary<string, Dictionary<long, CommandStatistics>>();
        if (!StatisticsByCommandByIP.ContainsKey(currIP))
            StatisticsByCommandByIP.Add(currIP, new Dictionary<long, CommandStatistics>());
        if (!StatisticsByCommandByIP[currIP].ContainsKey(cmd))
            StatisticsByCommandByIP[currIP].Add(cmd, new CommandStatistics());

        CommandStatistics stat = StatisticsByCommandByIP[currIP][cmd];
        stat.AverageWaiting = (stat.AverageWaiting * stat.Count + waitingTime * count);
        stat.Count += count;
        stat.AverageWaiting /= stat.Count;
    }
}
