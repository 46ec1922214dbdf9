/*
 * DNS query response whose Answer list holds the returned records.
 */
using System.Collections.Generic;

[System.Serializable]
public class DNSResponse
{
    public List<DNSAnswer> Answer;
}
