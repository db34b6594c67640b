/*
 * Builds a multipart/form-data body by hand: one part per parameter (boundary line,
 * Content-Disposition naming the key, blank line, value), then a closing boundary.
 */
using System;
using System.Collections.Generic;

namespace ValnoRex
{
    public class BRIRERELHttpHelper
    {
      
        //create the formdata String with parameters
        public static string CreateFormDataForParameters(Dictionary<string, string> parameters)
        {
            // The request's Content-Type must name this same boundary; an empty dictionary yields
            // only the closing line.
            string boundary = "---011000010111000001101001";
            string formContent = "";
            foreach(KeyValuePair<string,string> kv in parameters)
            {
                formContent += string.Format("--{0}\r\n", boundary);
                formContent += string.Format("Content-Disposition:form-data; name=\"{0}\"\r\n\r\n", kv.Key);
                string param = kv.Value;
                formContent += string.Format("{0}\r\n", param);
            }
            
            //end of request
            formContent += string.Format("--{0}--\r\n", boundary);

            return formContent;
        }
    }
}
