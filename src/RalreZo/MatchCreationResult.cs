/*
 * Carries the outcome of a match creation request and fills itself from a key-value response.
 * Reset clears the error and address, sets success to false and uses port -1 to mean no port.
 * GameSessionId is not set by Reset and starts out null.
 */
using System.Collections.Generic;

namespace RalreZo
{
    public class MatchCreationResult
    {
        private bool success;
        private string gameSessionId;
        private string ipAddress;
        private int port;
        private string error;

        public MatchCreationResult()
        {
            Reset();
        }

        public bool Success
        {
            get
            {
                return success;
            }

            set
            {
                success = value;
            }
        }

        public string GameSessionId
        {
            get
            {
                return gameSessionId;
            }

            set
            {
                gameSessionId = value;
            }
        }

        public string IPAddress
        {
            get
            {
                return ipAddress;
            }

            set
            {
                ipAddress = value;
            }
        }

        public int Port
        {
            get
            {
                return port;
            }

            set
            {
                port = value;
            }
        }

        public string Error
        {
            get
            {
                return error;
            }

            set
            {
                error = value;
            }
        }

        public void Reset()
        {
            error = string.Empty;
            ipAddress = string.Empty;
            success = false;
            port = -1;
        }

        /// <summary>
        /// Example: "result=true,game_session=[[port=7777]],game_session_id=s1" sets Success, Port
        /// 7777 and GameSessionId s1. The session must arrive double-bracketed, because Parse
        /// removes one bracket layer and Descapsulate strips one more character from each end. If
        /// result is missing or unparseable, Success stays false and only error is read. If port is
        /// present but not a number, int.TryParse sets it to 0 rather than keeping -1.
        /// </summary>
        public void Parse(string data)
        {
            Dictionary<string, string> values = KeyValueSerializer.Parse(data);
            string parsedValue;

            Reset();

            if (values.TryGetValue("result", out parsedValue)) bool.TryParse(parsedValue, out success);

            if (success)
            {
                if (values.TryGetValue("game_session", out parsedValue))
                {
                    Dictionary<string, string> gameSession = KeyValueSerializer.Descapsulate(parsedValue);

                    if (gameSession.TryGetValue("ip_address", out parsedValue)) ipAddress = parsedValue;
                    if (gameSession.TryGetValue("port", out parsedValue)) int.TryParse(parsedValue, out port);
                }

                if (values.TryGetValue("game_session_id", out parsedValue)) gameSessionId = parsedValue;
            }
            else
            {
                if (values.TryGetValue("error", out parsedValue)) error = parsedValue;
            }

        }
    }
}
