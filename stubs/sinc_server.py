"""Stand-in for the SINC server of a HotelTV install: on localhost:PORT, over HTTPS with the server
certificate and key of SSLFOLDER, it answers the two calls of the scheduled job with 200 and prints
each one's path; anything else gets 404.
Usage: python3 stubs/sinc_server.py PORT SSLFOLDER"""
import http.server
import os
import ssl
import sys

PATHS = ("/weatherDetails/processWeatherForecast", "/flightDetails/processFlightData")


class Handler(http.server.BaseHTTPRequestHandler):
    def do_POST(self):
        self.rfile.read(int(self.headers.get("Content-Length", 0)))
        if self.path not in PATHS:
            return self.do_GET()
        print(self.path, flush=True)
        self.send_response(200)
        self.send_header("Content-Length", "0")
        self.end_headers()

    def do_GET(self):
        self.send_error(404)


port, folder = int(sys.argv[1]), sys.argv[2]
server = http.server.HTTPServer(("localhost", port), Handler)
context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
context.load_cert_chain(os.path.join(folder, "server.crt"), os.path.join(folder, "server.key"))
server.socket = context.wrap_socket(server.socket, server_side=True)
server.serve_forever()
