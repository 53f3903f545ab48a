/*
 * Pulls attributes out of flat XML by searching the text. ParseString strips the header, doctype
 * and group wrapper, then reads self-closing item tags from front to back, one dictionary per tag.
 * Spaces inside double-quoted values are first swapped for a control character, so attributes can
 * be split on whitespace, and each attribute swaps them back. Static helpers collapse runs of
 * spaces and read one attribute from a group tag.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;

public class XMLParser{
	
	private const char spaceProtector = '\u001f';

    /// <summary>
    /// Returns null when the group is absent, else one dictionary per item; for example,
    /// &lt;scores&gt;&lt;s a="1"/&gt;&lt;s a="2"/&gt;&lt;/scores&gt; with group scores and item s
    /// gives a=1, then a=2.
    /// </summary>
    public Dictionary<string, string>[] ParseString(string xmlstring,string groupname, string itemtag) {
        var ElementsAttributes = new List<Dictionary<string,string>>();
		
        xmlstring = RemoveXMLHeaderTag(xmlstring);
        xmlstring = RemoveXMLDoctypeTag(xmlstring);
        // Spaces inside quoted values become spaceProtector so attributes can be split on spaces;
        // it is turned back into spaces when read.
        xmlstring = ProtectValueSpaces(xmlstring);
        xmlstring = RemoveGroupTag(xmlstring,groupname);
        if (xmlstring != null) {
            // Each pass reads the front item and RemoveItemTag cuts it off; the loop stops once no
            // "<item " comes before a "/>".
            for(Dictionary<string,string> Attributes = GetElementAttributes(xmlstring,itemtag); Attributes != null; Attributes = GetElementAttributes(xmlstring,itemtag)) {
                ElementsAttributes.Add(Attributes);
				
                xmlstring = RemoveItemTag(xmlstring,itemtag);
            }
            return ElementsAttributes.ToArray();
        }else{
			return null;
		}
    }
	
	public Dictionary<string,string> GetAttributes (string xmlstring, string element){
		xmlstring = ProtectValueSpaces(xmlstring);
		return GetElementAttributes(xmlstring,element);
	}

	/// <summary>
	/// Drops each space that follows another space outside double quotes, so "a   b" becomes "a b".
	/// It needs a non-empty string, since index 0 seeds previousChar.
	/// </summary>
	public static string CollapseMultiSpaces(string xmlstring){
		char previousChar = xmlstring[0];
		bool isInQuotes = false;
		StringBuilder sb = new StringBuilder();
		
		for (int i=0;i<xmlstring.Length;i++){
			char currentChar = xmlstring[i];
			if (xmlstring[i] == '\"'){
				isInQuotes = !isInQuotes;
			}
			
			if (isInQuotes || currentChar != ' ' || previousChar != ' '){
				sb.Append(currentChar);
				
				previousChar = currentChar;
			}
		}
		return sb.ToString();
	}
	
    Dictionary<string,string> GetElementAttributes(string xmlstring, string aElementName) {
        int nodeIdxStart = xmlstring.IndexOf("<" + aElementName + " ");
        // This takes the first "/>" in the whole string, so the element must be the first
        // self-closing tag; ParseString keeps this true by cutting off each item once it has been
        // read.
        int nodeIdxEnd = xmlstring.IndexOf("/>");
		
		if (nodeIdxStart > -1 && nodeIdxEnd > nodeIdxStart){
			var attributesdic = new Dictionary<string,string>();

			// get the full tag length
			int start = nodeIdxStart + 2 +aElementName.Length;
			// The length runs up to "/>": for <s a="1"/>, a start of 3 and an end of 8 give a="1".
			int length = nodeIdxEnd - start;
			
			// split attributes
			string attributesString = xmlstring.Substring(start,length);
			attributesString = attributesString.Trim();
			string[] attributesArray = attributesString.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			
			// process each attribute
			foreach (string attrib in attributesArray){
				string attribString = attrib.Replace(spaceProtector,' ');
		
				if (attribString != "/"){
				// Each attribute needs key="value"; the value may hold '=', and a missing '='
				// throws.
				string[] attribPair = attribString.Split(new char[] {'='}, 2);
					string key = attribPair[0];
					string val = attribPair[1];
				
					// Removes one character from each end, so "abc" gives abc and "" gives an
					// empty string; a repeated key keeps its last value.
					attributesdic[key] = val.Substring(1,val.Length - 2); // trim quotes
					}
    		}
			return attributesdic;
		}
		// no nodes where found
		return null;
    }

    /// <summary>
    /// Finds the first "&lt;group", then the first attr=" after it, and returns the text up to the
    /// next quote, or string.Empty if either is missing. For &lt;lists baserank="5"&gt;, lists and
    /// baserank give 5.
    /// </summary>
    public static string GetGroupAttribute(string xmlstring, string groupname,string attribute) {
        int tagIdxStart = xmlstring.IndexOf("<" + groupname);
		
		if(tagIdxStart > -1){
			
			tagIdxStart = xmlstring.IndexOf(attribute + "=\"",tagIdxStart);
			
			if (tagIdxStart > -1){
				tagIdxStart += attribute.Length + 2;
				// An empty value returns string.Empty.
				int tagIdxEnd = xmlstring.IndexOf("\"",tagIdxStart);
				
				if (tagIdxEnd > tagIdxStart){
					return xmlstring.Substring(tagIdxStart,tagIdxEnd - tagIdxStart);
				}
			}
		}
		return string.Empty;
    }

    /// <summary>
    /// In a="x y" b="z", only the space inside "x y" is replaced; single-quoted values are left as
    /// they are.
    /// </summary>
    static string ProtectValueSpaces(string xmlstring) {
        char[] xmlCharArray = xmlstring.ToCharArray();

        bool isInValue = false;

        for (int i = 0; i < xmlCharArray.Length; i++) {

            if (xmlCharArray[i] == '\"') {
                isInValue = !isInValue;
            }

            if (isInValue && xmlCharArray[i] == ' '){
				xmlCharArray[i] = spaceProtector;
			}
        }
        xmlstring = new string(xmlCharArray);
        return xmlstring;
    }

    /// <summary>
    /// Drops everything up to and including the first "/&gt;" when an opening "&lt;tag " comes
    /// before it, else returns the string unchanged.
    /// </summary>
    string RemoveItemTag(string xmlstring, string tagstring) {
		int tagIdxStart = xmlstring.IndexOf("<" + tagstring + " ");
        int tagIdxEnd = xmlstring.IndexOf("/>");
		
        if(tagIdxStart > -1 && tagIdxEnd > tagIdxStart){
			int start = tagIdxEnd + 2;
			
			xmlstring = xmlstring.Substring(start);
		}
		return xmlstring;
    }

    /// <summary>
    /// Returns the text between the '&gt;' of the first "&lt;group" tag and "&lt;/group&gt;". It
    /// returns null when "&lt;group" is absent, and the input unchanged when the closing tag is
    /// missing.
    /// </summary>
    string RemoveGroupTag(string xmlstring, string groupstr) {
        int tagitemIdx = xmlstring.IndexOf("<" + groupstr);
        if (tagitemIdx > -1) {
            int tagIdxStart = xmlstring.IndexOf(">",tagitemIdx);
            int tagIdxEnd = xmlstring.IndexOf("</" + groupstr + ">");
			
			if(tagIdxStart > -1 && tagIdxEnd > tagIdxStart){
				
				int start = tagIdxStart + 1;
				int length = (tagIdxEnd - start);
				
				xmlstring = xmlstring.Substring(start,length);
				                                       
			}
			return xmlstring;
        }else{
			return null;	
		}
    }

    string RemoveXMLHeaderTag(string xmlstring) {
        int xmlHeaderIdxStart = xmlstring.IndexOf("<?xml");
        int xmlHeaderIdxEnd = xmlstring.IndexOf("?>");

        if (xmlHeaderIdxStart > -1 && xmlHeaderIdxEnd > xmlHeaderIdxStart) {
            int indexOfStringToRemoveStart = xmlHeaderIdxEnd + 2;
			
            xmlstring = xmlstring.Substring(indexOfStringToRemoveStart);
        }
        return xmlstring;
    }

    string RemoveXMLDoctypeTag(string xmlstring) {
        int doctypeIdxEndSingle = xmlstring.IndexOf(">");
        int doctypeIdxStart = xmlstring.IndexOf("<!DOCTYPE");
		
        if (doctypeIdxEndSingle > -1 && doctypeIdxStart > doctypeIdxEndSingle) {
			
			int start = doctypeIdxEndSingle + 1;
			int length = (doctypeIdxStart - start);
			
            xmlstring = xmlstring.Substring(start,length);
        }
        return xmlstring;
    }
}
