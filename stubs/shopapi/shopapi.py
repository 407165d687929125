#!/usr/bin/env python3
"""Stand-in for the ShopEx shop's API server (XML API over HTTP POST and the SOAP api.php).

Not the real server: a small local double for trying and testing ShopReminder
("ShopEx小信使") where no shop can be had.  Python 3 standard library only.

    python3 stubs/shopapi/shopapi.py --port 8080 --data stubs/shopapi/sample.json

Listens on 127.0.0.1 only.  The data file (JSON, see sample.json) is read again
at EACH request, so orders/messages can be added while it runs.

XML API: POST to any path, form body `xmldata=<xml>&sign=<md5hex(xml + salt)>`
(url-encoded, decoded as a form like PHP's $_POST).  Commands Login,
GetNewOrderID, GetOrderInfo, GetRedirectSessionID; answer
<shopexapiresponse><command/><ver>1.0</ver><result/><maindata/></shopexapiresponse>
in no namespace.

SOAP API (api.php): POST of a SOAP 1.1 envelope (told apart from the XML API by
its body, so any path works; the client uses <dir of the API url>/api.php).
Document/literal, namespace SOAP_NS, methods GetNewOrderMessage, GetNewShopBBS,
GetNewGoodsComment with children clientid, shopid, sincetime, sign where
sign = md5hex(clientid + shopid + sincetime + salt) (the texts as sent).  The
result <XResult> holds, as escaped text, an XML document with the OLDEST item
newer than sincetime (or the empty root element).  Bad client/sign -> soap:Fault.

Times: every "yyyy-MM-dd HH:mm:ss" in the data file is the machine's LOCAL time;
unix seconds (timeid, sincetime, uptime) are converted with the local zone
(time.mktime), i.e. real epoch seconds.  Run stand-in and client in one zone.
"""
import argparse
import hashlib
import json
import secrets
import sys
import time
import xml.etree.ElementTree as ET
from decimal import Decimal
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs
from xml.sax.saxutils import escape

SOAP_ENV = "http://schemas.xmlsoap.org/soap/envelope/"
SOAP_NS = "http://api.beldevan.cn/soapapi/"

ORDER_FIELDS = ["orderid", "areaname", "ttypename", "weight", "ptypename", "paycur",
                "ifinvoicename", "ordertimevalue", "item_amount", "freight", "total_amount",
                "paymentrate", "paymoney", "invoiceform", "message", "memo", "name", "tel",
                "province", "addr", "email", "mobile", "zip", "sendtimevalue", "ordstate",
                "ifsk", "ordstatename", "paystatename"]
BUYER_FIELDS = ["name", "tel", "mobile", "email", "user", "zip"]
ITEM_FIELDS = ["bn", "name", "price", "nums", "amount"]

# SOAP method -> (data-file list, DataSet name, row element, row fields without uptime*)
SOAP_METHODS = {
    "GetNewOrderMessage": ("orderMessages", "orderMessages", "orderMessage",
                           ["orderid", "message", "username"]),
    "GetNewShopBBS": ("shopBbs", "shopBbsList", "shopBbs", ["id", "question", "username"]),
    "GetNewGoodsComment": ("goodsComments", "goodsComments", "goodsComment",
                           ["id", "goodsname", "question", "username"]),
}

DATA_FILE = None


class ApiError(Exception):
    """A refusal sent back to the client (errorinfo or soap:Fault)."""


def md5hex(text):
    return hashlib.md5(text.encode("utf-8")).hexdigest()


def to_seconds(timestr):
    """Local "yyyy-MM-dd HH:mm:ss" -> unix seconds."""
    return int(time.mktime(time.strptime(timestr, "%Y-%m-%d %H:%M:%S")))


def text(value):
    if isinstance(value, bool):
        return "true" if value else "false"
    if isinstance(value, float):
        return format(Decimal(repr(value)), "f")
    return str(value)


def elements(obj, fields):
    return "".join("<%s>%s</%s>" % (f, escape(text(obj[f])), f) for f in fields if f in obj)


def local_name(tag):
    return tag.rsplit("}", 1)[-1]


def children(elem):
    return dict((local_name(c.tag), (c.text or "").strip()) for c in elem) if elem is not None else {}


def load_data():
    try:
        with open(DATA_FILE, encoding="utf-8") as f:
            return json.load(f)
    except (OSError, ValueError) as e:
        raise ApiError("数据文件错误：%s" % e)


def check_client(data, clientid, signed_text, sign):
    for client in data.get("clients", []):
        if client.get("clientid") == clientid:
            if md5hex(signed_text + client.get("salt", "")) != (sign or "").strip().lower():
                raise ApiError("签名错误")
            return
    raise ApiError("客户端不存在：%s" % clientid)


def get_shop(data, shopid):
    shop = data.get("shops", {}).get(str(shopid).strip())
    if shop is None:
        raise ApiError("店铺不存在：%s" % shopid)
    return shop


def to_int(value, name):
    try:
        return int(value)
    except (TypeError, ValueError):
        raise ApiError("参数错误：%s" % name)


# ---------------------------------------------------------------- XML API
def cmd_login(data, md):
    for acc in data.get("accounts", []):
        if (str(acc.get("loginas")) == md.get("loginas", "").strip()
                and acc.get("loginname") == md.get("loginname")
                and acc.get("password", "").lower() == md.get("passwdmd5", "").lower()):
            return "<shopid>%d</shopid>" % int(acc["shopid"])
    raise ApiError("用户名或密码错误")


def cmd_new_order_id(data, md):
    shop = get_shop(data, md.get("shopid"))
    since = to_int(md.get("timeid"), "timeid")
    orders = [o for o in shop.get("orders", []) if to_seconds(o["ordertimevalue"]) > since]
    orders.sort(key=lambda o: to_seconds(o["ordertimevalue"]))
    ids = "".join("<orderid>%s</orderid>" % escape(text(o["orderid"])) for o in orders)
    return "<orderlist>%s</orderlist>" % ids


def cmd_order_info(data, md):
    shop = get_shop(data, md.get("shopid"))
    for o in shop.get("orders", []):
        if text(o.get("orderid")) == md.get("orderid"):
            xml = elements(o, ORDER_FIELDS)
            if o.get("buyerinfo"):
                xml += "<buyerinfo>%s</buyerinfo>" % elements(o["buyerinfo"], BUYER_FIELDS)
            for item in o.get("items", []):
                xml += "<orderitem>%s</orderitem>" % elements(item, ITEM_FIELDS)
            return xml
    raise ApiError("订单不存在：%s" % md.get("orderid"))


def cmd_session_id(data, md):
    get_shop(data, md.get("shopid"))
    return "<sessionid>%s</sessionid>" % secrets.token_hex(16)


COMMANDS = {"Login": cmd_login, "GetNewOrderID": cmd_new_order_id,
            "GetOrderInfo": cmd_order_info, "GetRedirectSessionID": cmd_session_id}


def xml_api(body):
    command = ""
    try:
        form = parse_qs(body, keep_blank_values=True)  # decoded as a form, like PHP's $_POST
        if "xmldata" not in form or "sign" not in form:
            raise ApiError("请求格式错误：需要 xmldata 和 sign")
        xml, sign = form["xmldata"][0], form["sign"][0]
        try:
            root = ET.fromstring(xml.lstrip("\ufeff").encode("utf-8"))
        except ET.ParseError as e:
            raise ApiError("XML格式错误：%s" % e)
        top = children(root)
        command = top.get("command", "")
        maindata = children(next((c for c in root if local_name(c.tag) == "maindata"), None))
        data = load_data()
        check_client(data, top.get("clientid", ""), xml, sign)
        if command not in COMMANDS:
            raise ApiError("未知命令：%s" % command)
        result, inner = "true", COMMANDS[command](data, maindata)
    except ApiError as e:
        result, inner = "false", "<errorinfo>%s</errorinfo>" % escape(str(e))
    return ('<?xml version="1.0" encoding="utf-8"?>\n<shopexapiresponse>'
            "<command>%s</command><ver>1.0</ver><result>%s</result><maindata>%s</maindata>"
            "</shopexapiresponse>" % (escape(command), result, inner))


# ---------------------------------------------------------------- SOAP api.php
def soap_envelope(inner):
    return ('<?xml version="1.0" encoding="utf-8"?>\n<soap:Envelope xmlns:soap="%s" '
            'xmlns:xsi="http://www.w3.org/2001/XMLSchema-instance" '
            'xmlns:xsd="http://www.w3.org/2001/XMLSchema"><soap:Body>%s</soap:Body>'
            "</soap:Envelope>" % (SOAP_ENV, inner))


def soap_fault(code, message):
    return soap_envelope("<soap:Fault><faultcode>soap:%s</faultcode><faultstring>%s</faultstring>"
                         "<detail /></soap:Fault>" % (code, escape(message)))


def newest_after(data, method, params):
    listname, dsname, rowname, fields = SOAP_METHODS[method]
    shop = get_shop(data, params.get("shopid"))
    since = to_int(params.get("sincetime"), "sincetime")
    items = [i for i in shop.get(listname, []) if to_seconds(i["uptimestring"]) > since]
    if not items:
        return "<%s />" % dsname
    item = min(items, key=lambda i: to_seconds(i["uptimestring"]))
    row = elements(item, fields) + "<uptime>%d</uptime><uptimestring>%s</uptimestring>" % (
        to_seconds(item["uptimestring"]), escape(item["uptimestring"]))
    return "<%s><%s>%s</%s></%s>" % (dsname, rowname, row, rowname, dsname)


def soap_api(body):
    """Returns (http status, response envelope)."""
    try:
        envelope = ET.fromstring(body.lstrip("\ufeff").encode("utf-8"))
        soap_body = next(c for c in envelope if local_name(c.tag) == "Body")
        call = next(iter(soap_body))
    except (ET.ParseError, StopIteration) as e:
        return 500, soap_fault("Client", "SOAP请求格式错误：%s" % e)
    method = local_name(call.tag)
    if method not in SOAP_METHODS:
        return 500, soap_fault("Client", "未知方法：%s" % method)
    p = children(call)
    try:
        data = load_data()
        check_client(data, p.get("clientid", ""),
                     p.get("clientid", "") + p.get("shopid", "") + p.get("sincetime", ""),
                     p.get("sign"))
        result = newest_after(data, method, p)
    except ApiError as e:
        return 500, soap_fault("Client", str(e))
    return 200, soap_envelope('<%sResponse xmlns="%s"><%sResult>%s</%sResult></%sResponse>' % (
        method, SOAP_NS, method, escape(result), method, method))


# ---------------------------------------------------------------- HTTP
class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"  # so that "Expect: 100-continue" (Mono) is answered
    server_version = "ShopApiStandIn/1.0"

    def read_body(self):
        return self.rfile.read(int(self.headers.get("Content-Length") or 0))

    def reply(self, status, body):
        raw = body.encode("utf-8")
        self.send_response(status)
        self.send_header("Content-Type", "text/xml; charset=utf-8")
        self.send_header("Content-Length", str(len(raw)))
        self.send_header("Connection", "close")
        self.end_headers()
        self.wfile.write(raw)
        self.close_connection = True

    def do_POST(self):
        body = self.read_body().decode("utf-8", "replace")
        if body.startswith("xmldata="):
            self.reply(200, xml_api(body))
        else:
            self.reply(*soap_api(body))


def main():
    global DATA_FILE
    ap = argparse.ArgumentParser(description="Stand-in for the ShopEx shop's API server")
    ap.add_argument("--port", type=int, default=8080)
    ap.add_argument("--data", required=True, help="JSON data file, re-read at each request")
    args = ap.parse_args()
    DATA_FILE = args.data
    try:
        load_data()  # fail early on a broken file
    except ApiError as e:
        sys.exit(str(e))
    server = ThreadingHTTPServer(("127.0.0.1", args.port), Handler)
    sys.stderr.write("shopapi stand-in on http://127.0.0.1:%d/ data=%s\n" % (args.port, DATA_FILE))
    try:
        server.serve_forever()
    except KeyboardInterrupt:
        pass
    finally:
        server.server_close()


if __name__ == "__main__":
    main()
