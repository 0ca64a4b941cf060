/*
 * Holds a string-to-string dictionary together with an integer, exposed through Java-style get and
 * set methods; the constructor passes both values through the setters.
 */
using System;
using System.Collections.Generic;


namespace ComunicationProtocol {
    public class ExecuteCommand {
        private Dictionary<String, String> commandLeft;
        private int commandMap;

        /// <summary>
        /// The dictionary reference is stored as passed, so later changes the caller makes to it
        /// are visible through getCommandLeft.
        /// </summary>
        public ExecuteCommand(Dictionary<String, String> tableData, int commandMap) {
            setCommandLeft(tableData);
            setCommandMap(commandMap);
        }

        public Dictionary<String, String> getCommandLeft() {
            return this.commandLeft;
        }

        public void setCommandLeft(Dictionary<String, String> commandLeft) {
            this.commandLeft = commandLeft;
        }

        public int getCommandMap() {
            return commandMap;
        }

        public void setCommandMap(int commandMap) {
            this.commandMap = commandMap;
        }


    }
}
