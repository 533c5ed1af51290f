#!/usr/bin/env python3
"""Stand-in for the vendor's licence web service (licenseregistration.asmx), for runs and tests here.

It answers the SOAP 1.1 calls of the add-in's proxy (002_DradeTec/src/LicenseRegistration/
LicenseRegistration.cs) and ALWAYS REFUSES: RegisterLicenseEx gives RegistrationSuccessful false
at level 0, GetRuntimeLicense gives no runtime licence, any other call a SOAP fault.

    LICENCE_SERVER_PORT=<port> python3 stubs/LicenseServer/licence_server.py

LICENCE_SERVER_PORT (0 or unset: a free port) and LICENCE_SERVER_HOST (default localhost) say
where it listens on this machine. Its first line on stdout is the URL to give the add-in's setting
DradeTec_LicenseRegistration_LicenseRegistration.
"""
import os
import sys
import xml.etree.ElementTree as ET
from http.server import BaseHTTPRequestHandler, HTTPServer
from xml.sax.saxutils import escape

SERVICE_NS = "http://licensing.example/LicensingService/"
SOAP_NS = "http://schemas.xmlsoap.org/soap/envelope/"
PATH = "/licensing/licenseregistration.asmx"


def envelope(body):
    return ('<?xml version="1.0" encoding="utf-8"?><soap:Envelope xmlns:soap="%s"><soap:Body>%s'
            '</soap:Body></soap:Envelope>' % (SOAP_NS, body)).encode("utf-8")


def register_license_ex(call):
    version = call.findtext("{%s}version" % SERVICE_NS) or "0"
    return ('<RegisterLicenseExResponse xmlns="%s"><RegisterLicenseExResult>'
            '<RegistrationSuccessful>false</RegistrationSuccessful><LicenseLevel>0</LicenseLevel>'
            '<Version>%s</Version><ExpiryDate>0001-01-01T00:00:00</ExpiryDate>'
            '</RegisterLicenseExResult></RegisterLicenseExResponse>' % (SERVICE_NS, escape(version)))


def get_runtime_license(call):
    return '<GetRuntimeLicenseResponse xmlns="%s" />' % SERVICE_NS


METHODS = {"RegisterLicenseEx": register_license_ex, "GetRuntimeLicense": get_runtime_license}


class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        data = self.rfile.read(int(self.headers.get("Content-Length") or 0))
        try:
            call = ET.fromstring(data).find("{%s}Body" % SOAP_NS)[0]
            name = call.tag.split("}")[-1]
            status, body = 200, METHODS[name](call)
        except Exception as ex:
            status = 500
            body = ('<soap:Fault><faultcode>soap:Client</faultcode><faultstring>%s</faultstring>'
                    '</soap:Fault>' % escape("Not served by the licence server stand-in: %r" % ex))
        reply = envelope(body)
        self.send_response(status)
        self.send_header("Content-Type", "text/xml; charset=utf-8")
        self.send_header("Content-Length", str(len(reply)))
        self.end_headers()
        self.wfile.write(reply)

    def log_message(self, fmt, *args):
        sys.stderr.write("licence server stand-in: %s\n" % (fmt % args))


def main():
    host = os.environ.get("LICENCE_SERVER_HOST", "localhost")
    server = HTTPServer((host, int(os.environ.get("LICENCE_SERVER_PORT") or 0)), Handler)
    print("http://%s:%d%s" % (host, server.server_address[1], PATH), flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
