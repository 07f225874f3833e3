#!/usr/bin/env python3
"""Seeder for the S3 replacement (moto_server): creates bucket sample-bucket and puts, for every atlas in
core's UK and French atlas lists, atlas_highRes/{filename}/{filename}{-6..-1,-HW,+1..+6}.png, 13 generated
charts, each visibly its own hour (a band that moves down the chart hour by hour).
Usage: seed.py http://127.0.0.1:PORT"""
import json, os, struct, sys, zlib
import boto3

HERE = os.path.dirname(os.path.abspath(__file__))
DATA = os.path.join(HERE, "..", "..", "core", "Data")
W, H = 300, 400


def png(hour):
    """A plain chart: light sea, a dark band at a height that tells the hour (-6 at the top, +6 at the bottom)."""
    top = (hour + 6) * H // 13
    rows = []
    for y in range(H):
        colour = (20, 40, 120) if top <= y < top + H // 13 else (200, 220, 235)
        rows.append(b"\0" + bytes(colour) * W)
    def chunk(kind, data):
        return struct.pack(">I", len(data)) + kind + data + struct.pack(">I", zlib.crc32(kind + data) & 0xffffffff)
    return (b"\x89PNG\r\n\x1a\n" + chunk(b"IHDR", struct.pack(">IIBBBBB", W, H, 8, 2, 0, 0, 0))
            + chunk(b"IDAT", zlib.compress(b"".join(rows))) + chunk(b"IEND", b""))


def filenames():
    with open(os.path.join(DATA, "atlases.json")) as f:
        lists = json.load(f)
    for atlas in lists["UK"] + lists["SHOM"]:
        yield atlas["filename"]


def main(endpoint):
    s3 = boto3.client("s3", endpoint_url=endpoint, region_name="eu-west-1",
                      aws_access_key_id="testing", aws_secret_access_key="testing")
    s3.create_bucket(Bucket="sample-bucket", CreateBucketConfiguration={"LocationConstraint": "eu-west-1"})
    charts = {h: png(h) for h in range(-6, 7)}
    for filename in filenames():
        for h, body in charts.items():
            suffix = "-HW" if h == 0 else ("+%d" % h if h > 0 else "%d" % h)
            s3.put_object(Bucket="sample-bucket", Key="atlas_highRes/%s/%s%s.png" % (filename, filename, suffix), Body=body)


if __name__ == "__main__":
    main(sys.argv[1])
