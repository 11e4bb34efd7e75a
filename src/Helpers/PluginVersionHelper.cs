/*
 * Asks an update server for the latest plugin version with a GET request to
 * "{projectName}/plugin/{releaseType}/version" under the given base URI. It returns the response
 * body with all whitespace and curly braces removed. A status other than 200 or any exception
 * gives null, and exceptions are also logged.
 */
using Clients.SailPlay.Extensions;
using Newtonsoft.Json;
using RestSharp;
using Serilog;
using System;
using System.Text.RegularExpressions;

namespace Plugin.SailPlay.App.Helpers
{
    public static class PluginVersionHelper
    {
        #region Public - Method (Methods)

        /// <summary>
        /// Получить данные о последнем обновлении плагина
        /// </summary>
        public static string GetLastVersion(string uri, string projectName, string releaseType)
        {
            // The string is turned into a Uri outside the other overload's try block, so a
            // malformed or null string throws here instead of returning null.
            return GetLastVersion(new Uri(uri), projectName, releaseType);
        }

        /// <summary>
        /// Получить данные о последнем обновлении плагина
        /// </summary>
        public static string GetLastVersion(Uri uri, string projectName, string releaseType)
        {
            try
            {
                var client = new RestClient(uri);
                var request = new RestRequest($"{projectName}/plugin/{releaseType}/version", Method.Get);

                var responce = client.Execute(request, Log.Logger);

                // A null response also fails this check and returns null.
                if (responce?.StatusCode != System.Net.HttpStatusCode.OK)
                {
                    return null;
                }

                // The pattern deletes every whitespace character and curly brace, so "{ 1.2.3 }\n"
                // becomes "1.2.3".
                return Regex.Replace(responce.Content, @"(([\s{}])*)", string.Empty);
            }
            catch (Exception e)
            {
                Serilog.Log.Error(e, "An error occurred while getting the current version of the plugin: {ErrorMessage}", e.Message);
            }

            return null;
        }

        #endregion Public - Method (Methods)
    }
}
